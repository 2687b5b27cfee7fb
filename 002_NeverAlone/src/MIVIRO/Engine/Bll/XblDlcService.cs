/*
 * A DlcService subclass that adds no members of its own.
 */
namespace Miviro.Engine.Bll
{
    public class XblDlcService : DlcService
    {
        public XblDlcService()
        {
        }
    }
}
