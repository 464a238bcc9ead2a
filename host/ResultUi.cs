// Unity's part for the "Result" scene (what Result.unity holds; loaded additively over the title):
// ResultScene with its score displays, new-record marks and the two button sets, ResultImageChanger.
using UnityEngine;
using static UiPrefabs;

static class ResultUi
{
    public static void Build()
    {
        var root = global::Build.Go("ResultScene");
        root.AddComponent<ResultImageChanger>();   // before ResultScene: it looks its buttons up before they are hidden
        var result = root.AddComponent<ResultScene>();
        var back = Canvas("Canvas", root);
        Img("Blackfilter", back, null);

        var main = Canvas("CanvasMain", root);
        var buttonRoot = Ui("ButtonRoot", main);
        var player = Ui("PlayerUI", buttonRoot);
        Img("line", player, TitleUi.Icon("result_line"));
        Img("ResultWindow", player, TitleUi.Icon("result_window"));
        Digits<ClcResultPoint>("Distance_Score_Root", player, ResultDigits);
        Digits<ClcResultPoint>("Box_Score_Root", player, ResultDigits);
        Digits<ClcResultPoint>("Gem_num_Root", player, ResultDigits);
        var newDistance = Img("NewRecord_Distance", player, null, typeof(Animator), typeof(ResultStarEffectEvent));
        var newBlock = Img("NewRecord_Block", player, null, typeof(Animator), typeof(ResultStarEffectEvent));
        foreach (var mark in new[] { newDistance, newBlock }) ClipEvent.Add(mark, "NewRecord", 0.3f, "OnStarSE");   // its star sound

        var buttons = Ui("buttons", buttonRoot);
        Btn("RetryButton", buttons, TitleUi.Icon("btn_retry"), result.OnRetry);
        Btn("ShareButton", buttons, TitleUi.Icon("btn_share"), result.OnShare);
        var high = Ui("buttons_HighScore", buttonRoot);
        Btn("RetryButton", high, TitleUi.Icon("btn_retry"), result.OnRetry);
        Btn("FavoriteButton", high, TitleUi.Icon("btn_favorite"), result.OnReview);
        Btn("ShareButton", high, TitleUi.Icon("btn_share"), result.OnShare);

        global::Build.Set(result, "m_ResultUIRoot", buttonRoot);
        global::Build.Set(result, "m_NewRecord_Distance", newDistance);
        global::Build.Set(result, "m_NewRecord_Block", newBlock);
    }
}
