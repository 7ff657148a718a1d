/*
 * Shared base for paged list menus: it loads the arrow textures, draws back and forward arrows and
 * a search field, and tracks webPageIndex, which the subclass sends with each request. A page
 * arrow or a search edit moves or resets webPageIndex and calls the subclass's LoadListItems. The
 * subclass shown here sets downloadInProgress while a request is out, which hides the arrows and
 * holds back search reloads until its reply is handled. maxPageIndex caps forward paging once the
 * last page is known.
 */
using System;
using UnityEngine;

public abstract class ListItemsScriptBase : MenuScriptBase
{
    protected ApiClient apiClient;
    protected bool downloadInProgress;
    protected int webPageIndex;
    protected Texture2D leftArrowTexture;
    protected Texture2D rightArrowTexture;
    protected Texture2D upArrowTexture;
    protected Texture2D downArrowTexture;
    protected Texture2D backgroundTexture;
    protected Texture2D selectedBackgroundTexture;
    protected Texture2D titleTexture;
    /// <summary>
    /// Last page that may be requested; it starts unbounded and is lowered once a short page
    /// arrives, which hides the forward arrows.
    /// </summary>
    protected int maxPageIndex = Int32.MaxValue;
    protected string searchString = String.Empty;
    protected String lastSearchString = String.Empty;
    protected SortTypes sortType = SortTypes.Date;
    /// <summary>
    /// Empty when ApiClient.UserName is set; otherwise a sign-in prompt whose wording depends on
    /// whether the platform check reports Android, Windows or neither. It is drawn only while the
    /// list is empty.
    /// </summary>
    protected string statusMessage =
        !String.IsNullOrEmpty(ApiClient.UserName)
            ? String.Empty
            : String.Format("Please make sure you are connected to the Internet\n and {0} account.",
                (!PlatformUtils.AndroidPlatform
                    ? !PlatformUtils.WindowsPlatform
                        ? "log in your Game Center"
                        : " go to game settings to create your "
                    : "log in your Google Play"));

    public override TextAnchor TitleAlignment
    {
        get { return TextAnchor.MiddleCenter; }
    }

    protected abstract int WEB_NUM_ITEMS_PER_PAGE { get; }

    protected void Start()
    {
        base.Start();

        // Reuses an ApiClient already on this GameObject and adds one only when none exists.
        apiClient = gameObject.GetComponent<ApiClient>();
        if (apiClient == null)
        {
            apiClient = gameObject.AddComponent<ApiClient>();
        }

        // Assign textures
        leftArrowTexture = (Texture2D) Resources.Load("GUI/ArrowLeft");
        rightArrowTexture = (Texture2D) Resources.Load("GUI/ArrowRight");
        upArrowTexture = (Texture2D) Resources.Load("GUI/ArrowUp");
        downArrowTexture = (Texture2D) Resources.Load("GUI/ArrowDown");
    }

    protected void OnDestroy()
    {
        try
        {
            Resources.UnloadAsset(leftArrowTexture);
            leftArrowTexture = null;
            Resources.UnloadAsset(rightArrowTexture);
            rightArrowTexture = null;
            Resources.UnloadAsset(upArrowTexture);
            upArrowTexture = null;
            Resources.UnloadAsset(downArrowTexture);
            downArrowTexture = null;

            Resources.UnloadAsset(titleTexture);
            titleTexture = null;
            // The background textures are released with Destroy instead of Resources.UnloadAsset,
            // since this code does not load them from Resources; the null checks cover the case
            // where they were never made.
            if (backgroundTexture != null)
            {
                Destroy(backgroundTexture);
                backgroundTexture = null;
            }
            if (selectedBackgroundTexture != null)
            {
                Destroy(selectedBackgroundTexture);
                selectedBackgroundTexture = null;
            }

            base.OnDestroy();

            // Runs after base.OnDestroy so that assets freed at every level of cleanup are
            // unloaded and collected together.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
        catch (Exception exc)
        {
            Debug.Log(exc);
        }
    }

    /// <summary>
    /// An empty Rect has width 0, which DrawArrowsAndStatusMessage treats as no arrow, so an arrow
    /// shows only if a subclass overrides its rect.
    /// </summary>
    protected virtual Rect LeftArrowRect
    {
        get { return new Rect(); }
    }

    protected virtual Rect RightArrowRect
    {
        get { return new Rect(); }
    }

    protected virtual Rect UpArrowRect
    {
        get { return new Rect(); }
    }

    protected virtual Rect DownArrowRect
    {
        get { return new Rect(); }
    }

    protected void OnSearchStringChanged()
    {
        webPageIndex = 0;
        LoadListItems();
    }

    protected abstract void LoadListItems();

    /// <summary>
    /// Grows the hit area by half its size on every side, so the tap target is twice as wide and
    /// tall as the drawn arrow: a 40x40 rect at (100,100) becomes 80x80 at (80,80).
    /// </summary>
    private Rect MakeOverflowRect(Rect rect)
    {
        float overflow = 0.5f;
        return new Rect(rect.x - overflow*rect.width, rect.y - overflow*rect.height, (1 + 2*overflow)*rect.width,
            (1 + 2*overflow)*rect.height);
    }

    protected void DrawArrowsAndStatusMessage(bool itemsAreNonZero)
    {
        if (!String.IsNullOrEmpty(statusMessage) && !itemsAreNonZero)
        {
            GUI.Label(ItemsRect, statusMessage, UIUtils.LabelStyleCenteredWhite);
        }

        // No arrows are drawn while a request is pending, so the page index cannot move under an
        // outstanding download.
        if (downloadInProgress)
        {
            return;
        }
        if (webPageIndex > 0)
        {
            // Left
            var leftArrowRect = LeftArrowRect;
            if (leftArrowRect.width > 0)
            {
                if (GUI.Button(MakeOverflowRect(LeftArrowRect), String.Empty, UIUtils.InvisibleButtonStyle))
                {
                    if (!downloadInProgress)
                    {
                        webPageIndex--;
                        LoadListItems();
                    }
                }
                GUI.DrawTexture(LeftArrowRect, leftArrowTexture);
            }
            // Up
            Rect upArrowRect = UpArrowRect;
            if (upArrowRect.width > 0)
            {
                if (GUI.Button(MakeOverflowRect(UpArrowRect), String.Empty, UIUtils.InvisibleButtonStyle))
                {
                    // Checked again because a left-arrow click earlier in the same pass may
                    // already have started a load; without this check both arrows could step the
                    // page back.
                    if (!downloadInProgress)
                    {
                        webPageIndex--;
                        LoadListItems();
                    }
                }
                GUI.DrawTexture(UpArrowRect, upArrowTexture);
            }
        }
        // Forward arrows need room below maxPageIndex and a non-empty current page, so an empty
        // page past the last item offers only the back arrows.
        if (webPageIndex < maxPageIndex)
        {
            if (itemsAreNonZero)
            {
                // Right
                var rightArrowRect = RightArrowRect;
                if (rightArrowRect.width > 0)
                {
                    if (GUI.Button(MakeOverflowRect(RightArrowRect), String.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        if (!downloadInProgress && webPageIndex < maxPageIndex)
                        {
                            webPageIndex++;

                            LoadListItems();
                        }
                    }
                    GUI.DrawTexture(RightArrowRect, rightArrowTexture);
                }
                // Down
                if (DownArrowRect.width > 0)
                {
                    if (GUI.Button(MakeOverflowRect(DownArrowRect), String.Empty, UIUtils.InvisibleButtonStyle))
                    {
                        // Both conditions are checked again because the right arrow may already
                        // have advanced the page and started a load in this same pass.
                        if (!downloadInProgress && webPageIndex < maxPageIndex)
                        {
                            webPageIndex++;

                            LoadListItems();
                        }
                    }
                    GUI.DrawTexture(DownArrowRect, downArrowTexture);
                }
            }
        }
    }

    protected void ShowSearchTextField()
    {
        var width = UIUtils.dialogButtonWidth;
        if (searchString == null)
        {
            searchString = String.Empty;
        }
        // The field is centred horizontally just above the dialog, one button height plus a margin
        // above its top edge.
        searchString = GUI.TextField(new Rect((Screen.width - width)/2,
            DialogRect.y - UIUtils.dialogButtonHeight - UIUtils.dialogMargin, width, UIUtils.dialogButtonHeight),
            searchString, UIUtils.TextFieldStyle);

        // Reloads only when the text differs from the last text acted on and no request is
        // pending. An edit made during a download is picked up on the first GUI pass after the
        // download ends, because lastSearchString still holds the older value.
        if (!downloadInProgress && !String.Equals(searchString, lastSearchString))
        {
            OnSearchStringChanged();
            lastSearchString = searchString;
        }
    }
}
