// The stage capture tool driven through the host's start: the AutoStageCapture scene captures every stage part to Patterns/NAME.png.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class CaptureTests
{
    [Fact]
    public void Job24_EachStagePartIsLoadedAndCaptured()
    {
        HostGame.Start("en", false, "AutoStageCapture");
        for (int i = 0; i < 600 && !HostGame.Log.Contains("-- End Capture. --"); i++) EngineDriver.Frame();
        Assert.Contains("-- End Capture. --", HostGame.Log);
        foreach (var name in StagePrefabs.SpecialStages.Concat(StagePrefabs.NormalStages))
        {
            Assert.Contains("Process: Stage/parts/" + name, HostGame.Log);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Patterns", name + ".png")), name);
        }
        Assert.Null(GameObject.Find("STAGE_START(Clone)"));
        NoException();
    }
}
