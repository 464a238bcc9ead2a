// Stands in for the PlatformDialog plugin (the device's native alert dialog): Show prints the dialog and it stays
// up until the host (or a test) presses a button with PlatformDialog.Press(ok); then the button's callback runs.
using System;
using StubSupport;

public static class PlatformDialog
{
    public enum Type
    {
        SubmitOnly,
        OKCancel
    }

    static string s_OkLabel = "OK";
    static string s_CancelLabel = "Cancel";
    static Type s_Type;
    static Action s_OnOk;
    static Action s_OnCancel;

    public static bool IsShowing { get; private set; }
    public static string Message { get; private set; }

    public static void SetButtonLabel(string ok, string cancel)
    {
        s_OkLabel = ok;
        s_CancelLabel = cancel;
    }

    public static void Show(string message, Type type, Action onOk, Action onCancel)
    {
        IsShowing = true;
        Message = message;
        s_Type = type;
        s_OnOk = onOk;
        s_OnCancel = onCancel;
        string buttons = type == Type.OKCancel ? "[" + s_OkLabel + "] [" + s_CancelLabel + "]" : "[" + s_OkLabel + "]";
        SdkRunner.Print("[Dialog] " + (message ?? "").Replace("\n", " / ") + " " + buttons);
    }

    // Presses OK (ok) or Cancel; false when no dialog is up or it has no such button.
    public static bool Press(bool ok)
    {
        if (!IsShowing || (!ok && s_Type == Type.SubmitOnly))
        {
            return false;
        }
        Action callback = ok ? s_OnOk : s_OnCancel;
        IsShowing = false;
        s_OnOk = null;
        s_OnCancel = null;
        SdkRunner.Print("[Dialog] pressed " + (ok ? s_OkLabel : s_CancelLabel));
        if (callback != null)
        {
            callback();
        }
        return true;
    }
}
