using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;

namespace NeverAlone.Host
{
    // The pause menu with the pages of its tabs, the quit popup, the insights menu that the loading
    // page opens and the insight video, as the editor would have them: only the objects and values
    // that their code looks up or binds, blank placeholders for art. A button calls the method that
    // its inspector names, as a tap does.
    public static partial class Scenes
    {
        // The pause menu: its toolbar of the three tabs (Options on), each showing its page, the
        // cycle icons on the tab that is on; stepping past the first tab presses the achievements
        // button, past the last the quit button. Special or Pause closes it.
        static PauseMenuUIPage PauseMenu()
        {
            PauseMenuUIPage menu = Page<PauseMenuUIPage>("PauseMenu", "UI.ResumeGame");
            GameObject bar = Child(menu.gameObject, "Toolbar");
            ToggleGroup group = bar.AddComponent<ToggleGroup>();
            ToolbarBehavior toolbar = bar.AddComponent<ToolbarBehavior>();
            Set(toolbar, "m_parentPage", menu);
            Set(toolbar, "m_leftButton", ButtonTo(bar, "Achievements", toolbar, "ShowAchievementsWindow"));
            Set(toolbar, "m_rightButton", ButtonTo(bar, "Quit", menu, "ShowQuitPopup"));
            Tab(group, ToolbarTabBehavior.TabType.Insights, InsightsPage(menu.gameObject, menu));
            Tab(group, ToolbarTabBehavior.TabType.ChapterSelect, ChapterSelectPage(menu));
            GameObject options = Tab(group, ToolbarTabBehavior.TabType.Options, OptionsPage(menu));
            Set(toolbar, "m_cycleIconsObject", Child(options, "CycleIcons").AddComponent<RectTransform>());
            return menu;
        }

        static GameObject Tab(ToggleGroup group, ToolbarTabBehavior.TabType type, UIPageBehavior page)
        {
            bool on = type == ToolbarTabBehavior.TabType.Options;
            page.gameObject.SetActive(on);
            GameObject go = Child(group.gameObject, type + "Tab");
            Toggle toggle = go.AddComponent<Toggle>();
            toggle.isOn = on;
            toggle.group = group;
            ToolbarTabBehavior tab = go.AddComponent<ToolbarTabBehavior>();
            Set(tab, "m_uiPage", page);
            Set(tab, "m_type", type);
            Engine.AddPersistentListener(toggle.onValueChanged, tab, "OnValueChanged");
            return go;
        }

        // The insights gallery: a carousel of the insights that insights.txt lists, each with its
        // thumbnail (locked or its own), its new icon, its download, play and share buttons, its
        // progress bar and file size, and the dots under it; the popups for no connection and for
        // no room, and the share popup.
        static CulturalInsightsUIPage InsightsPage(GameObject parent, UIPageBehavior menu)
        {
            PickerScrollRect carousel;
            CulturalInsightsUIPage page = CarouselPage<CulturalInsightsUIPage>(parent, "Insights", menu, out carousel);
            Set(page, "m_connectionErrorPrefab", Popup<ErrorUIPage>("NoConnection", "OnConfirm"));
            ErrorUIPage noRoom = Popup<ErrorUIPage>("NoRoom", "OnConfirm");
            ShareInsightUIPage share = SharePopup();
            foreach (Insight.InsightEntry insight in Insight.Insights)
            {
                CulturalInsightCarouselItem item = Item<CulturalInsightCarouselItem>(carousel, insight.m_thumbnail, menu);
                GameObject i = item.gameObject;
                Set(item, "m_insightId", int.Parse(insight.m_id));
                Set(item, "m_insightName", insight.m_thumbnail);
                Set(item, "m_newIconImage", Child(i, "New").AddComponent<RawImage>());
                Set(item, "m_thumbnailImage", Child(i, "Thumbnail").AddComponent<RawImage>());
                Set(item, "m_lockedTexture", Texture("Locked"));
                Set(item, "m_unlockedTexture", Texture(insight.m_thumbnail));
                Set(item, "m_memoryPopupPrefab", noRoom);
                Set(item, "m_downloadBackground", Child(i, "DownloadBackground").AddComponent<Image>());
                Set(item, "m_downloadButton", ButtonTo(i, "Download", item, "DownloadVideo"));
                Set(item, "m_playButton", ButtonTo(i, "Play", item, "PlayVideo"));
                Set(item, "m_shareButton", ButtonTo(i, "Share", item, "ShareInsight"));
                GameObject bar = Child(i, "Progress");
                ProgressBar progress = bar.AddComponent<ProgressBar>();
                Set(progress, "m_fillImage", bar.AddComponent<Image>());
                Set(item, "m_downloadProgressBar", progress);
                Set(item, "m_fileSizeText", Child(i, "Size").AddComponent<Text>());
                Set(item, "m_shareInsightPopupPrefab", share);
            }
            Set(page, "m_pageControl", PageControl(page.gameObject, carousel));
            return page;
        }

        // The share popup: Twitter (the tweet sheet: the message, the tag that every tweet
        // carries and the count of what is left), Facebook, or cancel.
        static ShareInsightUIPage SharePopup()
        {
            ShareInsightUIPage share = Popup<ShareInsightUIPage>("ShareInsight", "PostToTwitter", "PostToFacebook", "Cancel");
            TweetSheetUIPage tweet = Popup<TweetSheetUIPage>("TweetSheet", "OnConfirmed", "OnCancelled");
            Set(tweet, "m_inputField", Child(tweet.gameObject, "Message").AddComponent<MIVIRO.UI.InputField>());
            Text tag = Child(tweet.gameObject, "Tag").AddComponent<Text>();
            tag.text = "#MyInsights";
            Set(tweet, "m_permanentText", tag);
            Set(tweet, "m_charCountText", Child(tweet.gameObject, "Count").AddComponent<Text>());
            Set(share, "m_tweetSheetPopupPrefab", tweet);
            return share;
        }

        // Chapter select: a carousel of the chapters that menus.txt offers to it, each with the
        // icons of its insights and the reset button that the chapter being played shows, and the
        // dots under it; a chapter loads, or restarts from its checkpoint, after a confirmation.
        static ChapterSelectUIPage ChapterSelectPage(UIPageBehavior menu)
        {
            PickerScrollRect carousel;
            ChapterSelectUIPage page = CarouselPage<ChapterSelectUIPage>(menu.gameObject, "ChapterSelect", menu, out carousel);
            Set(page, "m_resetConfirmationPrefab", Confirm("ResetConfirmation"));
            ConfirmDenyUIPage load = Confirm("LoadConfirmation");
            GameObject icon = Engine.CreatePrefab("InsightIcon");
            ChapterSelectInsightIconBehavior insightIcon = icon.AddComponent<ChapterSelectInsightIconBehavior>();
            Set(insightIcon, "m_image", icon.AddComponent<Image>());
            Set(insightIcon, "m_unlockedSprite", new Sprite { name = "Unlocked" });
            Set(insightIcon, "m_lockedSprite", new Sprite { name = "Locked" });
            new JSONFile().Load(FilePaths.MenuPath, () => { }, entry =>
            {
                if (!JSONUtil.GetBool(entry, "CHAPTERSELECT", false))
                    return;
                ChapterSelectCarouselItem item = Item<ChapterSelectCarouselItem>(carousel, JSONUtil.GetString(entry, "THUMBNAIL"), menu);
                Set(item, "m_chapterIndex", JSONUtil.GetInt(entry, "INDEX", 0));
                Set(item, "m_zoneId", JSONUtil.GetInt(entry, "ID", 0));
                Set(item, "m_alwaysUnlocked", JSONUtil.GetBool(entry, "ALWAYSUNLOCKED", false));
                Set(item, "m_loadConfirmationPrefab", load);
                GameObject reset = ButtonTo(item.gameObject, "Reset", page, "ResetFromCheckpoint").gameObject;
                reset.SetActive(false);
                Set(item, "m_resetButtonObject", reset);
                Set(item, "m_insightDisplayLayoutGroup", Child(item.gameObject, "Insights").AddComponent<HorizontalLayoutGroup>());
                Set(item, "m_insightIconPrefab", insightIcon);
            });
            Set(page, "m_pageControl", PageControl(page.gameObject, carousel));
            return page;
        }

        // The options: a carousel of pages. On the game, sound and controls pages each row is a
        // picker (off and on, a volume from 0 to 10, the pad's layouts and sensitivities) whose
        // change the options apply; the language page steps through the languages; the data
        // page's rows delete the insight videos or the saves after a confirmation, and its
        // sign-out buttons show for the networks signed in to; the credits page rolls the credits.
        static OptionsUIPage OptionsPage(UIPageBehavior menu)
        {
            PickerScrollRect carousel;
            OptionsUIPage page = CarouselPage<OptionsUIPage>(menu.gameObject, "Options", menu, out carousel);

            GameObject group = null;
            void Group(string name)
            {
                group = Item<OptionsCarouselPickerItem>(carousel, name, menu).gameObject;
                Set(group.GetComponent<OptionsCarouselPickerItem>(), "m_canvasGroup", group.AddComponent<CanvasGroup>());
            }
            // A row named for its picker's field.
            void Row(string name, string apply, int values)
            {
                GameObject row = Child(group, name);
                PickerMenuItem item = row.AddComponent<PickerMenuItem>();
                Set(item, "m_parentPage", menu);
                Set(item, "m_selectionObject", Child(row, "Selection"));
                PickerScrollRect picker = Picker(row, "Picker");
                for (int i = 0; i < values; ++i)
                    Set(Item<IntPickerItem>(picker, "Value" + i, null), "m_value", i);
                Set(item, "m_scrollRect", picker);
                Set(page, "m_" + char.ToLower(name[0]) + name.Substring(1) + "Picker", picker);
                Engine.AddPersistentListener(picker.OnFocusedItemChanged, page, apply);
            }
            Group("Game");
            Row("GameplayHints", "ApplyGameplayHintsSetting", 2);
            Row("GameSubtitles", "ApplyGameSubtitlesSetting", 2);
            Row("InsightsSubtitles", "ApplyInsightSubtitlesSetting", 2);
            Group("Sound");
            Row("MusicVolume", "ApplyMusicVolumeSetting", 11);
            Row("EffectsVolume", "ApplyEffectsVolumeSetting", 11);
            Row("VoiceVolume", "ApplyVoiceVolumeSetting", 11);
            Group("Controls");
            Row("GamepadLayout", "ApplyGamepadLayout", 2);
            Row("JoystickSensitivity", "ApplyGamepadSensitivity", 3);

            // A toggle a language of languages.txt, the indicator moving to the one chosen.
            LanguageCarouselPickerItem languages = Item<LanguageCarouselPickerItem>(carousel, "Language", menu);
            Set(languages, "m_canvasGroup", languages.gameObject.AddComponent<CanvasGroup>());
            ToggleGroup toggles = languages.gameObject.AddComponent<ToggleGroup>();
            Transform indicator = Child(languages.gameObject, "Indicator").transform;
            new JSONFile().Load(FilePaths.AvailableLanguagesPath, () => { }, entry =>
            {
                GameObject language = Child(languages.gameObject, JSONUtil.GetString(entry, "LONGCODE"));
                language.AddComponent<Toggle>().group = toggles;
                LanguageToggleBehavior toggle = language.AddComponent<LanguageToggleBehavior>();
                Set(toggle, "m_languageLongCode", language.name);
                Set(toggle, "m_selectionIndicator", indicator);
            });

            Group("Data");
            foreach (string delete in new[] { "DeleteInsightData", "DeleteSaveData" })
            {
                Button button = ButtonTo(group, delete, page, delete);
                ButtonMenuItem row = button.gameObject.AddComponent<ButtonMenuItem>();
                Set(row, "m_parentPage", menu);
                Set(row, "m_button", button);
            }
            Set(page, "m_insightDataPopupPrefab", Confirm("DeleteInsightData"));
            Set(page, "m_saveDataPopupPrefab", Confirm("DeleteSaveData"));
            foreach (string network in new[] { "Twitter", "Facebook" })
            {
                Button signOut = ButtonTo(group, network + "SignOut", page, "SignOutOf" + network);
                signOut.gameObject.SetActive(false);
                Set(page, "m_" + network.ToLower() + "SignOutButton", signOut);
            }
            Set(page, "m_facebookAppSignoutPrefab", Popup<ErrorUIPage>("FacebookAppSignout", "OnConfirm"));
            foreach (OptionsCarouselPickerItem rows in carousel.content.GetComponentsInChildren<OptionsCarouselPickerItem>(true))
                Set(rows, "m_menuItems", new List<MenuItemBehavior>(rows.GetComponentsInChildren<MenuItemBehavior>(true)));

            CreditsCarouselItem credits = Item<CreditsCarouselItem>(carousel, "Credits", menu);
            ButtonTo(credits.gameObject, "ShowCredits", credits, "ShowCredits");
            Set(credits, "m_creditsUIPagePrefab", Popup<CreditsUIPage>("Credits"));
            return page;
        }

        // A page under parent that shows a carousel and knows the menu it is on.
        static T CarouselPage<T>(GameObject parent, string name, UIPageBehavior menu, out PickerScrollRect carousel) where T : Component
        {
            GameObject go = Child(parent, name);
            go.AddComponent<RectTransform>();
            T page = go.AddComponent<T>();
            carousel = Picker(go, "Carousel");
            Set(page, "m_scrollRect", carousel);
            Set(page, "m_parentPage", menu);
            return page;
        }

        // The insights menu that Insight opens on the loading page: the gallery, which Special
        // closes.
        static CulturalInsightsMenuUIPage InsightsMenu()
        {
            CulturalInsightsMenuUIPage menu = Popup<CulturalInsightsMenuUIPage>("CulturalInsightsMenu");
            InsightsPage(menu.gameObject, menu);
            return menu;
        }

        // The insight video that an NGUI insights list plays: it fades and scales in, the overlay
        // on the movie until its delay is up; the controls, which input shows for a while, with the
        // play and back prompts; the close prompt at its end.
        static VideoPlayback InsightVideo()
        {
            GameObject go = Engine.CreatePrefab("InsightVideo");
            FadeIn(go);
            go.AddComponent<TweenScale>().enabled = false;
            VideoPlayback video = go.AddComponent<VideoPlayback>();
            video.m_overlay = Texture("Overlay");
            video.m_videoMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "Video" };
            video.m_moviePlayer = Child(go, "Movie").AddComponent<UITexture>();
            video.m_moviePlayer.mainTexture = video.m_overlay;
            video.m_controls = FadeIn(Child(go, "Controls"));
            video.m_play = Child(video.m_controls.gameObject, "Play").AddComponent<UILabel>();
            video.m_back = Child(video.m_controls.gameObject, "Back").AddComponent<UILabel>();
            video.m_movieClose = FadeIn(Child(go, "Close")).GetComponent<UIWidget>();
            return video;
        }

        // An NGUI widget, faded out, with the fade in that its code plays.
        static TweenAlpha FadeIn(GameObject go)
        {
            go.AddComponent<UIWidget>().alpha = 0f;
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.duration = 0.1f;
            fade.enabled = false;
            return fade;
        }

        // A popup page prefab; its buttons call the page's methods that they are named after.
        static T Popup<T>(string name, params string[] buttons) where T : MenuUIPage
        {
            GameObject go = Engine.CreatePrefab(name);
            go.AddComponent<CanvasGroup>();
            T page = go.AddComponent<T>();
            foreach (string method in buttons)
                ButtonTo(go, method, page, method);
            return page;
        }

        static ConfirmDenyUIPage Confirm(string name)
        {
            return Popup<ConfirmDenyUIPage>(name, "OnConfirmButtonPressed", "OnDenyButtonPressed");
        }

        static Button ButtonTo(GameObject parent, string name, Object target, string method)
        {
            GameObject go = Child(parent, name);
            Button button = go.AddComponent<Button>();
            button.image = go.AddComponent<Image>();
            Engine.AddPersistentListener(button.onClick, target, method);
            return button;
        }

        // A carousel or picker: a scroll rect whose content a picker layout group lays out in a
        // row; it snaps to its items itself, so it does not pull its content back.
        static PickerScrollRect Picker(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<RectTransform>();
            PickerScrollRect picker = go.AddComponent<PickerScrollRect>();
            GameObject content = Child(go, "Content");
            content.AddComponent<RectTransform>();
            picker.content = (RectTransform)content.transform;
            picker.vertical = false;
            picker.movementType = ScrollRect.MovementType.Unrestricted;
            Set(picker, "m_layoutGroup", content.AddComponent<PickerLayoutGroup>());
            return picker;
        }

        // An item of a picker, with an image that takes the pointer; a carousel's item knows the
        // page it is on.
        static T Item<T>(PickerScrollRect picker, string name, UIPageBehavior parentPage) where T : PickerItemBehavior
        {
            GameObject go = Child(picker.content.gameObject, name);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            T item = go.AddComponent<T>();
            if (parentPage != null)
                Set(item, "m_parentPage", parentPage);
            return item;
        }

        // The dots under a carousel, a lock icon an item.
        static DynamicPageControl PageControl(GameObject page, PickerScrollRect carousel)
        {
            GameObject go = Child(page, "PageControl");
            DynamicPageControl dots = go.AddComponent<DynamicPageControl>();
            Set(dots, "m_scrollRect", carousel);
            for (int i = 0; i < carousel.content.childCount; ++i)
            {
                GameObject icon = Child(go, "Icon" + i);
                icon.AddComponent<Image>();
                DynamicPageControlIconBehavior lockIcon = icon.AddComponent<DynamicPageControlIconBehavior>();
                Set(lockIcon, "m_unlockedSprite", new Sprite { name = "Unlocked" });
                Set(lockIcon, "m_lockedSprite", new Sprite { name = "Locked" });
            }
            return dots;
        }
    }
}
