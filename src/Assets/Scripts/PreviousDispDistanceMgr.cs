/*
 * Shows the saved previous migration length through DispNumMgr. Start draws it and records
 * PrevCount, and Update redraws only when the saved value differs from PrevCount; Awake applies
 * this class's font settings.
 */
using UnityEngine;

public class PreviousDispDistanceMgr : DispNumMgr {

  private uint PrevCount = uint.MaxValue;

  public float FONT_SIZE = 64;

  public float FONT_SCALE = 0.2f;

  void Awake() {
    base.Awake();
    BASE_FONT_SIZE = FONT_SIZE;
    BASE_FONT_SCALE = FONT_SCALE;
  }

  private uint dispNumber { get { return UserData.savedata.migration_length_prev; } }
  void Start() {
    base.Start();
    dispPoint(dispNumber);
    PrevCount = dispNumber;
  }

  void Update() {
    //  変化してなければUpdateしない
    if (PrevCount != dispNumber) {
      dispPoint(dispNumber);
      base.Update();
    }
  }
}
