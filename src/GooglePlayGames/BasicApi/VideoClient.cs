/*
 * Defines enums for video capture mode, overlay state and quality level; each uses -1 for Unknown,
 * and the overlay states start at 1, leaving 0 unassigned.
 */
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum VideoCaptureMode
    {
        Unknown = -1,
        File = 0,
        Stream = 1
    }
    
    public enum VideoCaptureOverlayState
    {
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }
    
    public enum VideoQualityLevel
    {
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
