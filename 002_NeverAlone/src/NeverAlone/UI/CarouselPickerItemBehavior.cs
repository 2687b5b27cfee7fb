/*
 * A picker item with a required parent page whose active state it reports, and which plays a
 * highlight sound when it gains focus while its scroll rect is flicking.
 */
namespace NeverAlone.UI
{
    using System;

    using UnityEngine;

    public class CarouselPickerItemBehavior : PickerItemBehavior
    {
#pragma warning disable 0649
        [SerializeField] private UIPageBehavior m_parentPage;

        [SerializeField] private string m_onFocusedAudioId = "SFX_Menu_Highlight";
#pragma warning restore 0649

        public bool ParentPageActive
        {
            get
            {
                if (this.m_parentPage)
                {
                    return this.m_parentPage.Active;
                }

                return false;
            }
        }

        public override void OnFocused()
        {
            base.OnFocused();

            // Focus changes while the game is not playing, or when the scroll rect is in any state
            // other than Flicking, play no sound.
            if (Application.isPlaying && this.m_scrollRect.CurrentState == PickerScrollRect.State.Flicking)
            {
                AudioController.Play(this.m_onFocusedAudioId);
            }
        }

        public override void OnUnfocused()
        {
            base.OnUnfocused();
        }

        protected virtual void Awake()
        {
            // Loading fails here when no parent page is assigned, so ParentPageActive's false
            // fallback is never reached at run time.
            if (this.m_parentPage == null)
            {
                throw new MissingFieldException("m_parentPage");
            }
        }
    }
}
