namespace modernFVC.Views
{
    /// <summary>
    /// Decisions for writing one edited parameter: whether to send it at all, and to which setup.
    /// Setup 1 values live in "read", setup 2 values in "read1".
    /// </summary>
    public static class ParamWrite
    {
        /// <summary>
        /// Only a device with a port that is not offline is written; otherwise the edit stays in
        /// the project only.
        /// </summary>
        public static bool ShouldWrite(bool hasDevice, bool isOffline)
        {
            return hasDevice && !isOffline;
        }

        /// <summary>
        /// Single-setup and linked items are always sent from setup 1; others from the setup the
        /// edit was made in.
        /// </summary>
        public static bool FromFirstSetup(bool twoSetups, bool linked, string setupTag)
        {
            return !twoSetups || linked || setupTag != SetupTag(false);
        }

        public static string SetupTag(bool isSetup1)
        {
            return isSetup1 ? "read" : "read1";
        }
    }
}
