// What StagePrefabTable keeps of one stage part: its ground (length, blocks, heights).
public struct StageInfo
{
    public StageApperInfo Apper;
}
