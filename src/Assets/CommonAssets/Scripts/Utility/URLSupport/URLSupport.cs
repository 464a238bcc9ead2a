using UnityEngine;

// The outside pages the game opens.
public static class URLSupport
{
    const string ReviewPageURL = "https://play.google.com/store/apps/details?id=com.elnebex.journey";
    const string ArtistPageURL = "https://play.google.com/store/apps/dev?id=elnebex";
    const string FacebookURL = "https://www.facebook.com/elnebex";
    const string WebPageURL = "https://www.elnebex.com/";
    const string TokusyohouURL = "https://www.elnebex.com/tokusyohou.html";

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

    // the page required by the law on specified commercial transactions
    public static void JumpToTokusyohou()
    {
        Application.OpenURL(TokusyohouURL);
    }
}
