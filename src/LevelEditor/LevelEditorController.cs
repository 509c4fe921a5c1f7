namespace LevelEditor
{
    /// <summary>
    /// The level editor's test level. No level is edited here, so none is set.
    /// </summary>
    public static class LevelEditorController
    {
        public static LevelConfig testLevelConf = null;
        public static int testLevelSeed = 0;
    }
}
