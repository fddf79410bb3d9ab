namespace TELTATRO.MimicRecorderKit
{
    /// <summary>
    /// The last three members are menu states; only Disabled means the recorder cannot be used.
    /// </summary>
    public enum RecorderControllerState
    {
        /// <summary>
        /// The recorder is disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// The recorder is enabled but not recording
        /// </summary>
        Idle,

        /// <summary>
        /// Menu state: A region is being picked
        /// </summary>        
        PickingRegion,

        /// <summary>
        /// Menu state: We are recording
        /// </summary>
        Recording,

        /// <summary>
        /// Menu state: We are recording but paused
        /// </summary>
        Paused        
    }
}
