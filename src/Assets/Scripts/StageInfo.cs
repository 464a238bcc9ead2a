// StagePrefabTable が持つステージパーツ1つ分の情報：地面（長さ、ブロック、高さ）
public struct StageInfo
{
    /// <summary>
    /// Held by value; copying a StageInfo copies this field too.
    /// </summary>
    public StageApperInfo Apper;
}
