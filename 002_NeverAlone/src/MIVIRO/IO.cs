namespace MIVIRO.IO { }
