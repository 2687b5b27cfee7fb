/*
 * Unsigned command codes 200 to 204 for back, menu, pause, play and view.
 */
using System;

public class XboxOneSystemConstants
{
    public const UInt32 BackCommand = 200;
    public const UInt32 MenuCommand = 201;
    public const UInt32 PauseCommand = 202;
    public const UInt32 PlayCommand = 203;
    public const UInt32 ViewCommand = 204;
}
