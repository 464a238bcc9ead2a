/*
 * Shows the saved previous step_box count through DispNumMgr, drawing it in Start and again on
 * every Update, with font settings from Awake.
 */
using UnityEngine;

public class PreviousDispDropBlocksMgr : DispNumMgr
{

  public float FONT_SIZE = 64;

  public float FONT_SCALE = 0.2f;

  void Awake() {
    base.Awake();
    BASE_FONT_SIZE = FONT_SIZE;
    BASE_FONT_SCALE = FONT_SCALE;
  }

  private uint dispNumber { get { return UserData.savedata.step_box_prev; } }
  void Start() {
    base.Start();
    dispPoint(dispNumber);
  }

  void Update() {
    dispPoint(dispNumber);
    base.Update();
  }
}
