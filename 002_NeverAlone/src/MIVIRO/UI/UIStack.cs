using System;
using System.Collections.Generic;
using UnityEngine;


namespace MIVIRO.UI
{
    ///<summary>A stack based component for managing a list of IUIPages.</summary>
    public class UIStack : MonoBehaviour
    {
        #region Members
        /// <summary>
        /// Flags that can be combined: Intro|Outro allows both transitions.
        /// </summary>
        [Flags]
        public enum TransitionType
        {
            None  = 0, ///< No transition.
            Intro = 1, ///< In-transition desired.
            Outro = 2, ///< Out-transition desired.
        }

        private List<IUIPage> m_pages; ///< Page container.
        #endregion

        #region Constructors
        /// <summary>
        /// The page list is made in the constructor.
        /// </summary>
        public UIStack()
        {
            m_pages = new List<IUIPage>();
        }
        #endregion

        #region Properties
        public int Count { get { return m_pages.Count; } }
        #endregion

        #region Public methods
        ///<summary>Pushes a page onto the stack with both intro and outro transitions.</summary>
        ///<param name="page">Page instance.</param>
        public void Push(IUIPage page)
        {
            Push(page, TransitionType.Intro|TransitionType.Outro);
        }

        ///<summary>Pushes a page onto the stack.</summary>
        ///<param name="page">Page instance.</param>
        ///<param name="transition">Enable/disable transitions.</param>
        public void Push(IUIPage page, TransitionType transition)
        {
            if (page == null)
            {
                throw new ArgumentNullException("Push: 'page' is null.");
            }

            // Deactivate the current top page before pushing
            if (Count > 0)
            {
                IUIPage p = Peek();
                if (p != null)
                {
                    p.Active = false;
                    p.OnHide((transition & TransitionType.Outro) == TransitionType.Outro);
                }
            }

            m_pages.Add(page);
            page.Active = true;
            page.OnPush((transition & TransitionType.Intro) == TransitionType.Intro);
        }

        ///<summary>Pops the top page.</summary>
        public void Pop()
        {
            Pop(TransitionType.Intro|TransitionType.Outro);
        }

        ///<summary>Pops the top page.</summary>
        public void Pop(TransitionType transition)
        {
            Pop(Count-1, transition);
        }

        ///<summary>Pops a series of pages such that the 'pageIndex' is at the top.</summary>
        ///<param name="pageIndex">Index of page.</param>
        public void PopTo(int pageIndex)
        {
            PopTo(pageIndex, TransitionType.Intro|TransitionType.Outro);
        }

        ///<summary>Pops a series of pages such that the 'pageIndex' is at the top.</summary>
        ///<param name="pageIndex">Page index.</param>
        ///<param name="transition">Enable/disable transitions.</param>
        public void PopTo(int pageIndex, TransitionType transition)
        {
            if (pageIndex < 0 || pageIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("PopTo: 'pageIndex' is out of range.");
            }

            // Only the first page popped may play its outro, and only the last pop may play the
            // new top page's intro; middle pops run with no transition.
            TransitionType t = transition&TransitionType.Outro;

            for (int i = Count-1; i > pageIndex; --i)
            {
                if (i == pageIndex+1)
                {
                    t |= transition&TransitionType.Intro;
                }
                this.Pop(t);
                t = TransitionType.None;
            }
        }

        ///<summary>Pops a series of pages such that the 'page' is at the top.</summary>
        ///<param name="page">Page instance.</param>
        public void PopTo(IUIPage page)
        {
            PopTo(page, TransitionType.Intro|TransitionType.Outro);
        }

        ///<summary>Pops a series of pages such that the 'page' is at the top.</summary>
        ///<param name="page">Page instance.</param>
        ///<param name="transition">Enable/disable transitions.</param>
        public void PopTo(IUIPage page, TransitionType transition)
        {
            if (page == null)
            {
                throw new ArgumentNullException("PopTo: 'page' is null.");
            }

            int i = m_pages.IndexOf(page);
            if (i == -1)
            {
                throw new InvalidOperationException("PopTo: 'page' not contained in the UIStack.");
            }

            this.PopTo(i, transition);
        }

        ///<summary>Pops all pages.</summary>
        public void PopAll()
        {
            // Each page is popped with Outro only, so no page under it plays an intro while the
            // stack empties.
            while (Count > 0)
            {
                this.Pop(TransitionType.Outro);
            }
        }

        ///<summary>Peeks at the top page.</summary>
        ///<returns>Top page.</returns>
        public IUIPage Peek()
        {
            if (Count > 0)
            {
                return m_pages[Count-1];
            }
            // Peek throws on an empty stack, unlike Pop, which just returns.
            throw new InvalidOperationException("Peek: UIStack is empty.");
        }
        #endregion

        #region Private methods
        ///<summary>Pops the page located at 'pageIndex'.</summary>
        ///<param name="pageIndex">Page index.</param>
        ///<param name="transition">Enable/disable transitions.</param>
        private void Pop(int pageIndex, TransitionType transition)
        {
            if (Count == 0)
            {
                return;
            }

            // The public overloads always pass the top index.
            IUIPage p = Peek(pageIndex);
            if (p != null)
            {
                p.Active = false;
                p.OnPop((transition & TransitionType.Outro) == TransitionType.Outro);
            }
            
            m_pages.RemoveAt(pageIndex);
		
            // The page below is shown only when the removed page was the top.
            if (pageIndex == Count && Count > 0)
            {
                IUIPage p2 = Peek();
                if (p2 != null)
                {
					p2.Active = true;
                    p2.OnShow((transition & TransitionType.Intro) == TransitionType.Intro);
                }
                else
                {
                    // A null entry that lands on top is popped too, so popping goes on until a
                    // real page or an empty stack.
                    this.Pop(transition);
                }
            }
        }

        ///<summary>Peeks at the page located 'pageIndex'.</summary>
        ///<param name="pageIndex">Page Index.</param>
        ///<return>Page.</return>
        private IUIPage Peek(int pageIndex)
        {
            return m_pages[pageIndex];
        }
        #endregion

    } // class UIStack
} // namespace MIVIRO.UI
