/*
 * Static build flags. SteamPowered and DemoBuild query the DebugConsole service's console
 * variables on every read, with no caching, while FinalBuild, PreviewBuild and StandaloneBuild
 * return fixed values.
 */
namespace MIVIRO
{
    public class Build
    {
        static public bool SteamPowered
        {
            get
            {
                DebugConsole consoleService = Game.Acquire<DebugConsole>();
                Variable isSteam;
                // A missing service or variable yields false. Only an integer above 0 turns the
                // flag on, so 0 or a negative value means off.
                if(consoleService != null)
                {
                    if(consoleService.GetConsoleVariable("steam", out isSteam))
                    {
                        if(isSteam.Integer > 0)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }
        }
        
        static public bool DemoBuild
        {
            get
            {
                // The testing override wins before the console variable is consulted.
                if (BELVONIATestingSettings.ForceDemoMode())
                {
                    return true;
                }

                DebugConsole consoleService = Game.Acquire<DebugConsole>();
                Variable isDemo;
                if(consoleService != null)
                {
                    if(consoleService.GetConsoleVariable("demomode", out isDemo))
                    {
                        if(isDemo.Integer > 0)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// These are constants: FinalBuild is true and the two properties below are false, whatever
        /// the console settings.
        /// </summary>
        static public bool FinalBuild
        {
            get
            {
                return true;
            }
        }
        
        static public bool PreviewBuild
        {
            get
            {
                return false;
            }
        }
        
        static public bool StandaloneBuild
        {
            get
            {
                return false;
            }
        }
    }
}
