///-------------------------------------------------------------------------------------------------
// summary:	Implements the input action class
//----------------------------------------------------------------------------------------------------
public class InputAction
{
    ///-------------------------------------------------------------------------------------------------
    // summary:	Values that represent the different types of actions that the InputManager is tracking.
    //           Each action maps to a bit so that input action frames can insert 
    //           masks without having to iterate the action map
    //----------------------------------------------------------------------------------------------------

    public enum Action
    {
		/// <summary>
		/// The values double as bit indices for ActionMask, so None must stay 0 and the others must
		/// stay consecutive.
		/// </summary>
		None         = 0,
		Jump         = 1,
		Special      = 2,
		Interact     = 3,
		SwimBoost    = 4,
		Toggle       = 5,
		Up           = 6,
		Down         = 7,
		Left         = 8,
		Right        = 9,
		Horizontal   = 10, 
		Vertical     = 11, 
		Horizontal2  = 12,
		Vertical2    = 13, 
		PlayerControl = 14, // Switching control to humans
		AIControl    = 15, // Switching control to AI virtual consciousness
		Pause = 16,         // Pause button
		PrevSpawn = 17,     // Cycles through player spawn points
		NextSpawn = 18,     // Cycles through player spawn points
		Insight = 19,       // Invokes an Insight session
        Debug   = 20,       // Invokes some sort of debug command.
		/// <summary>
		/// UITabCycle has the same value as Debug, so both names test and set the same mask bit.
		/// </summary>
		UITabCycle = 20,
        DebugTrigger2 = 21, // Debug trigger #2.
        Debug2      = 22,   // Debug #2
        Debug3      = 23,   // Debug #3
		UINextTab 	= 24,	// Tab next
		UIPrevTab 	= 25,  // Tab Prev
        Count,
    };

    /// <summary>
    /// All numbers, corresponding to action names, underneath should be powers of two.
    /// Needed for bitmasking.
    /// If we have more than 32 fixed actions then the underlying type must be widened.
    /// </summary>
    public enum ActionMask
    {
		/// <summary>
		/// Each mask is bit (value - 1), for example Jump gives 1, Interact gives 4 and UIPrevTab
		/// gives 1&lt;&lt;24. Values of 32 or more would not fit in an int.
		/// </summary>
		Jump = 1<<((int)Action.Jump-1),
		Special = 1<<((int)Action.Special-1),
		Interact = 1<<((int)Action.Interact-1),
		SwimBoost = 1<<((int)Action.SwimBoost-1),
		Toggle = 1<<((int)Action.Toggle-1),
		Up = 1<<((int)Action.Up-1),
		Down = 1<<((int)Action.Down-1),
		Left = 1<<((int)Action.Left-1),
		Right = 1<<((int)Action.Right-1),
		Horizontal = 1<<((int)Action.Horizontal-1),
		Vertical = 1<<((int)Action.Vertical-1),
		Horizontal2 = 1<<((int)Action.Horizontal2-1),
		Vertical2 = 1<<((int)Action.Vertical2-1),
		PlayerControl = 1<<((int)Action.PlayerControl-1),
		AIControl = 1<<((int)Action.AIControl-1),
		Pause = 1<<((int)Action.Pause-1),
		PrevSpawn = 1<<((int)Action.PrevSpawn-1),
		NextSpawn = 1<<((int)Action.NextSpawn-1),
		Insight = 1<<((int)Action.Insight-1),
        Debug   = 1<<((int)Action.Debug-1),
        DebugTrigger2 = 1<<((int)Action.DebugTrigger2-1),
        Debug2 = 1<<((int)Action.Debug2-1),
        Debug3 = 1<<((int)Action.Debug3-1),
		UINextTab = 1<<((int)Action.UINextTab-1),
		UIPrevTab = 1<<((int)Action.UIPrevTab-1),
    }

    /// <summary>
    /// Values that represent the different states that an action could be in.
    /// </summary>
    public enum ActionState
    {
        /// <summary>
        /// On is 0, so a default ActionState is On, and the constructors set Off explicitly where
        /// needed.
        /// </summary>
        On = 0,
        Off,
    };

    /// <summary>
    /// Default constructor.
    /// </summary>
    public InputAction ()
    {
        m_action        = InputAction.Action.None;
        m_state         = InputAction.ActionState.Off;
        m_value         = 0.0f;
        m_integerValue  = 0;
    }

    /// <summary>
    /// Constructor that allows intialising all fields of this class.
    /// </summary>
    public InputAction (InputAction.Action _action, InputAction.ActionState _state, float _value, int _integerValue) 
    {
        Set( _action, _state, _value, _integerValue );
    }

    /// <summary>
    /// Constructor that allows intialising all fields of this class with the float and int value zeroed.
    /// </summary>
    public InputAction (InputAction.Action _action, InputAction.ActionState _state) 
    {
        Set( _action, _state, 0.0f, 0 );
    }

    public static InputAction.Action ConvertStringToAction(string action)
    {
		// Names are compared case-insensitively. Enum.GetNames and Enum.GetValues return entries
		// in the same order, so index i picks the matching value. A null argument throws, and an
		// unknown name returns None.
		string[] names = System.Enum.GetNames(typeof(InputAction.Action));
		var i = 0;
		foreach (string name in names)
		{
			if(name.ToLower().CompareTo(action.ToLower()) == 0)
			{
				System.Array values = System.Enum.GetValues(typeof(InputAction.Action));
				return (InputAction.Action)	values.GetValue(i);
			}
			++i;
		}
		return InputAction.Action.None;
	}
	
	public static bool IsSet(Action a, int flags)
	{
		int mask = ToMask(a);
		// Every bit of the mask must be set. For the single-bit masks this means the action's own
		// bit is on.
		return (flags & mask) == mask;
	}
	
	public static int Set(Action a, int flags = 0, bool set=true)
	{
		if(set)
		{
			return flags | ToMask(a);
		}
		else
		{
			// Passing set=false is the same as calling Clear.
			return Clear(a,flags);
		}
	}
	
	public static int Clear(Action a, int flags)
	{
		return flags & ~(ToMask(a));
	}
	
	public static ActionMask ToMaskEnum(Action a)
	{
		return (ActionMask)ToMask(a);
	}
	
	public static int ToMask(Action a)
	{
		// None gives a shift of -1, which C# masks to 31, so its mask is the sign bit.
		return 1 << ((int)a-1);
	}
	
    ///-------------------------------------------------------------------------------------------------
    // summary:	Sets this InputAction object, updating it's fields to the specified values..
    //
    // arguments:
    //
    // _action -  action type that this object should represent.
    // _state  -  Action state.
    // _value  -  Float value for the action.
    // _integerValue   -  Integer value for the action.
    //----------------------------------------------------------------------------------------------------
    public void Set (InputAction.Action _action, InputAction.ActionState _state, float _value, int _integerValue) 
    {
        m_action        = _action;
        m_state         = _state;
        m_value         = _value;
        m_integerValue  = _integerValue;
    }

    ///-------------------------------------------------------------------------------------------------
    // summary:	Gets the action element from the fields of this action class.
    //
    // returns:	The action.
    //----------------------------------------------------------------------------------------------------
    public InputAction.Action action { get { return m_action; } }

    ///-------------------------------------------------------------------------------------------------
    // summary:	Gets the state element of this action class.
    //
    // returns:	Action state.
    //----------------------------------------------------------------------------------------------------
    public InputAction.ActionState State { get { return m_state; } }

    ///-------------------------------------------------------------------------------------------------
    // summary:	Gets and sets the float value for this action.
    //----------------------------------------------------------------------------------------------------
    public float Value { 
        get 
        {
            return m_value;
        }

        set
        {
            m_value = value;
            // The integer copy rounds up, for example 0.2 becomes 1 and -0.7 becomes 0.
            m_integerValue = UnityEngine.Mathf.CeilToInt( value );
        }
    }

    ///-------------------------------------------------------------------------------------------------
    // summary:	Gets and sets the keyed signed integer value of this action.
    //----------------------------------------------------------------------------------------------------
    public int Integer 
    {
        get
        {
            return m_integerValue;
        }
        
        set
        {
            m_integerValue = value;
            // Setting the integer keeps the float exact, because every int written here converts
            // directly.
            m_value = (float)value;
        }
    }

    ///-------------------------------------------------------------------------------------------------
    // Fields
    //----------------------------------------------------------------------------------------------------
    private InputAction.Action m_action;
    private InputAction.ActionState m_state;
    private float m_value;    
    private int m_integerValue;
}
