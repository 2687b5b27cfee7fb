namespace Miviro.Engine.Bll.Platform { }
