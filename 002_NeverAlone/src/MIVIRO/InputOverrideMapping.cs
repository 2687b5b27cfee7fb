using System.Collections.Generic;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// A set of key bindings from one override file, whose entries each give a KEY, an ACTION and
    /// a VALUE (1 when missing), as a "bind" line of the binding script does.
    /// </summary>
    public class InputOverrideMapping
    {
        private List<InputBindings.InputBinding> m_bindings = new List<InputBindings.InputBinding>();

        public InputOverrideMapping()
        {
        }

        /// <summary>
        /// False when the file cannot be read. Entries with an unknown key or action are skipped.
        /// </summary>
        public bool Load( string path )
        {
            JSONFile json = new JSONFile();
            return json.Load( path, OnFileRead, OnEntry );
        }

        private void OnFileRead()
        {
            m_bindings.Clear();
        }

        private void OnEntry( JSONObject obj )
        {
            KeyCode code = KeyCodeUtils.ConvertStringToKeyCode( JSONUtil.GetString( obj, "KEY", string.Empty ) );
            InputAction.Action action = InputAction.ConvertStringToAction( JSONUtil.GetString( obj, "ACTION", string.Empty ) );
            if ( code == KeyCode.None || action == InputAction.Action.None )
            {
                return;
            }
            m_bindings.Add( new InputBindings.InputBinding( action, code, JSONUtil.GetFloat( obj, "VALUE", 1.0f ) ) );
        }
    }
}
