/*
 * Opens the game's external pages. Each method hands one fixed URL constant to
 * Application.OpenURL. Nothing checks the URL, and no result is returned to the caller.
 */
using UnityEngine;

// ゲームから開く外部ページ
public static class URLSupport
{
    const string ReviewPageURL = "YOUR_REVIEW_PAGE_URL";
    const string ArtistPageURL = "YOUR_ARTIST_PAGE_URL";
    const string FacebookURL = "YOUR_FACEBOOK_URL";
    const string WebPageURL = "YOUR_WEB_PAGE_URL";
    const string TokusyohouURL = "YOUR_TOKUSYOHOU_URL";

    public static void JumpToReviewPage()
    {
        Application.OpenURL(ReviewPageURL);
    }

    public static void JumpToArtistPage()
    {
        Application.OpenURL(ArtistPageURL);
    }

    public static void JumpToFacebook()
    {
        Application.OpenURL(FacebookURL);
    }

    public static void JumpToWebPage()
    {
        Application.OpenURL(WebPageURL);
    }

    // 特定商取引法に基づく表記のページ
    public static void JumpToTokusyohou()
    {
        Application.OpenURL(TokusyohouURL);
    }
}
