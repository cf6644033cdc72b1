namespace MediaPortal.GUI.TVGemist
{
    /// <summary>
    /// The plug-in's window ids, the ones its windows' GetID return.
    /// </summary>
    public static class MyTVGemistWindows
    {
        public enum Ids
        {
            TVGEMIST = 6799,
            UITZENDINGGEMIST = 6800,
            UITZENDINGGEMIST_INFO = 6801,
            RTLGEMIST = 6802,
            SBSGEMIST = 6803,
        }
    }
}
