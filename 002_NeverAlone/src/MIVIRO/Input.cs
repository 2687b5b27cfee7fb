namespace MIVIRO.Input { }
