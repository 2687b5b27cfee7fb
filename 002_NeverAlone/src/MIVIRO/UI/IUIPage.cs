namespace MIVIRO.UI
{
    ///<summary>A page that a UIStack pushes, pops, hides and shows.</summary>
    public interface IUIPage
    {
        bool Active { get; set; }

        void OnPush(bool doTransition);
        void OnPop(bool doTransition);
        void OnShow(bool doTransition);
        void OnHide(bool doTransition);
    }
}
