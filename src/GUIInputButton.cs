/*
 * Turns each frame's mouse or touch input over a GUI object's screen rectangle into Press,
 * Release, Held, Over or Leave interactions and dispatches them. A TICK message runs Update, which
 * calls ProcessInput. ProcessInput picks ProcessTouches or ProcessMouse, then passes the result to
 * the editor object and to the nested Events class, which toggles state visuals and fires
 * synapses, signals and delegates. A static _currentButtonPath, shared by all instances, records
 * which button owns the interaction, so outside the "Game" location only one button can claim it
 * at a time. Activate and interactive messages combine into the Enabled flag that gates Update.
 */
using UnityEngine;

public class GUIInputButton : NeuronEx {
	/// <summary>
	/// Values follow Unity's mouse button indexes (0 left, 1 right, 2 middle), and -1 stands for no
	/// button.
	/// </summary>
	const int MOUSE_NONE = -1;
	const int MOUSE_LEFT = 0;
	const int MOUSE_MIDDLE = 2;
	const int MOUSE_RIGHT = 1;
	const string DRAG_ON_HELD_STRING = "dragOnHeld";
	const string LEAVE_ON_DRAG_STRING = "leaveOnDrag";
	public const string INSIDE_CLIPPING_AREA_STRING = "insideClippingArea";
	private GUIObject _guiObject;
	public GUIEd_Object _editorObject;
	InteractionType _interaction;
	InteractionType _previousInteraction;
	bool _active;
	bool _interactive = true;
	bool _over;
	int _mouseButton = MOUSE_NONE;
	/// <summary>
	/// -1 means no finger is tracked. Once a finger is set, ProcessInput keeps taking the touch
	/// path even after Input.touches empties, until ProcessTouches clears it.
	/// </summary>
	int _fingerId = -1;
	private string _thisButtonPath = string.Empty;
	bool _touchCancelled;
	bool _touchInside;
	Vector2 _currentPosition, _pressPosition;
	/// <summary>
	/// Offsets of the GUI object captured at Press time; ProcessDrag adds the pointer delta to
	/// them.
	/// </summary>
	float _pressXOffset, _pressYOffset;
	public bool _releaseOutside = false;
	/// <summary>
	/// Mouse button that was still down when the cursor left the bounds while Held. On re-entry,
	/// ProcessMouse turns it into a fresh Press for that button.
	/// </summary>
	int _heldOutside = MOUSE_NONE;
	private IGUIClippingArea _clippingArea;
	Events _internalEvents;
	/// <summary>
	/// Static, so every button instance sees the same owner path.
	/// </summary>
	private static string _currentButtonPath = string.Empty;
	internal enum InteractionType {
		None,
		Press,
		Release,
		Held,
		Over,
		Leave,
		Enable,
		Disable
	}
	public GUIInputButton( TorroNor.Neuron parent, TorroNor.CreationParameters parameters )
		: base( parent, parameters ) {
		// Prefers the GUIObject referenced by a "container" child and falls back to the parent.
		TorroNor.Neuron container = tryGetChild( "container" );
		if( container == null ) {
			_guiObject = getParent() as GUIObject;
		} else {
			_guiObject = container.NeuronRef as GUIObject;
		}
			
		if( _guiObject == null ) {
			Debug.LogError( "A GUIInputButton must be a child of a GUIObject" );
		}
		this.VerifyProperty( ENABLED_STRING, true );
		_internalEvents = new Events( this );
	}

	public bool touchInsideBounds {
		get { return _touchInside; }
	}

	public Vector2 currentInputPosition_Screen {
		get { return _currentPosition; }
	}

	/// <summary>
	/// Position relative to the top-left of the object's screen bounds, e.g. pointer (150,80) with
	/// bounds at (100,50) gives (50,30).
	/// </summary>
	public Vector2 currentInputPosition_Object {
		get { 
			var screenBounds = _guiObject.screenBounds;
			return _currentPosition - new Vector2( screenBounds.x, screenBounds.y );
		}
	}

	/// <summary>
	/// Each axis is clamped to the object's size, e.g. width 200 maps object-space x -20 to 0 and
	/// 250 to 200.
	/// </summary>
	public Vector2 currentInputPosition_Clamped {
		get {
			var screenBounds = _guiObject.screenBounds;
			var objectSpacePosition = _currentPosition - new Vector2( screenBounds.x, screenBounds.y );
			return new Vector2( Mathf.Clamp( objectSpacePosition.x, 0f, screenBounds.width ), Mathf.Clamp( objectSpacePosition.y, 0f, screenBounds.height ) );
		}
	}

	/// <summary>
	/// A missing enabled child reads as false.
	/// </summary>
	public bool Enabled {
		get {
			var enableNeuron = tryGetChild( ENABLED_STRING );
			return enableNeuron != null && enableNeuron.Boolean;
		}
		set { setValue( ENABLED_STRING, value ); }
	}

    public override void onMessage(TorroNor.Neuron messageItem, TorroNor.Neuron resultItem) {
		base.onMessage( messageItem, resultItem );
        var messageName = messageItem.getName();
        switch (messageName) {
            case TICK_STRING:
                Update();
                break;
            case INSIDE_CLIPPING_AREA_STRING:
                _clippingArea = (IGUIClippingArea)getNeuron(messageItem.Text);
                break;
            // Enabled needs both flags, and _active starts false, so a button processes no input
            // until it gets an activate message.
            case INTERACTIVE_STRING:
				_interactive = true;
				Enabled = _active && _interactive;
                break;
            case NONINTERACTIVE_STRING:
				// Ownership is released before disabling; otherwise the static path would keep
				// other buttons from interacting outside the game.
				if( IsCurrentButton ) {
					EndButtonInteraction();
				}
				_interactive = false;
				Enabled = _active && _interactive;
                break;
            case ACTIVATE_STRING:
				_active = true;
				Enabled = _active && _interactive;
                break;
            case DEACTIVATE_STRING:
				if( IsCurrentButton ) {
					EndButtonInteraction();
				}
				_active = false;
				Enabled = _active && _interactive;
				if( _editorObject != null ) {
					// Update stops processing input once disabled, so no real Leave would follow
					// a hover or Held. This sends the editor object's Leave state directly.
					if( _over || _interaction == InteractionType.Held ) { // fake a leave interaction
						_editorObject.ObjectStateChanged( "Leave" );
					}
				}
                break;
        }
    }

	/// <summary>
	/// Dereferences _editorObject, so it must be set first. It hides the press, release, held and
	/// over states and sets the leave state to the given flag.
	/// </summary>
	public void ResetState( bool active = true ) {
		_internalEvents.SetStateVis( _editorObject.onPressState, false );
		_internalEvents.SetStateVis( _editorObject.onReleaseState, false );
		_internalEvents.SetStateVis( _editorObject.onHeldState, false );
		_internalEvents.SetStateVis( _editorObject.onOverState, false );
		_internalEvents.SetStateVis( _editorObject.onLeaveState, active );
	}

	private void Update() {

		if( getParent() == null ) {
			return;
		}

		// Clearing _mouseButton means ProcessMouse's previousButton matches no button after
		// re-enabling, so no Release or Held carries over.
		if( Enabled == false ) {
			_mouseButton = MOUSE_NONE;
			return;
		}

		if( _guiObject.initialised && Facades<GUILayoutFacade>.Instance.interactive) {
			ProcessInput( _guiObject.screenBounds );
		}
		
	}

	/// <summary>
	/// While this button's path is still empty, an empty owner path also makes IsCurrentButton
	/// true.
	/// </summary>
	bool CanInteract {
		get {
			// If nothing is interactive at the moment or this button is already current button, this is always true
			// otherwise, it is only true if we're in the game.
			return _currentButtonPath == string.Empty || IsCurrentButton || Facades<FlowFacade>.Instance != null && Facades<FlowFacade>.Instance.CurrentLocation == "Game";
		}
	}

	private void StartButtonInteraction() {
		ValidateButtonPath();
		_currentButtonPath = _thisButtonPath;
	}

	private void EndButtonInteraction() {
		_currentButtonPath = string.Empty;
	}

	private bool IsCurrentButton {
		get { 
			ValidateButtonPath();
			return _currentButtonPath == _thisButtonPath;
		}
	}

	/// <summary>
	/// The path is re-read on every check because monoObject may not exist yet. Until it does, the
	/// path stays empty.
	/// </summary>
	void ValidateButtonPath() {
		if( _guiObject != null && _guiObject.monoObject != null ) {
			_thisButtonPath = _guiObject.monoObject.path;
		}
	}

	void ProcessInput( Rect? bounds ) {

		// The touch path is taken whenever any touch exists or a finger is already tracked;
		// otherwise the mouse is read.
		_interaction = Input.touches.Length > 0 || _fingerId != -1 ? ProcessTouches( bounds ) : ProcessMouse( bounds );

		// A frame with no interaction releases ownership held by this button.
		if( IsCurrentButton && _interaction == InteractionType.None ) {
			EndButtonInteraction();
		}

		// This reads as (CanInteract && interaction != None) || Leave, so a Leave is always
		// handled, even while another button owns the interaction. That lets a button clear its
		// hover or held visuals without taking ownership from the current owner.
		if ( CanInteract && _interaction != InteractionType.None || _interaction == InteractionType.Leave ) {
		
			if( CanInteract ) {
				StartButtonInteraction();
			}

			if( _editorObject != null ) {
				_editorObject.ObjectStateChanged ( _interaction.ToString() );
			}

			// The press position and offsets are the base that ProcessDrag measures from on later
			// Held frames.
			if( _interaction == InteractionType.Press ) {
				_pressPosition = _currentPosition;
				_pressXOffset = _guiObject.bounds.xoffset;
				_pressYOffset = _guiObject.bounds.yoffset;
			}

			// Dragging runs only while Held and only when the GUI object's dragOnHeld flag is
			// true.
			if( _interaction == InteractionType.Held && _guiObject.getBoolean( DRAG_ON_HELD_STRING ) ) {
				ProcessDrag();
			}

			_internalEvents.Trigger( _interaction );

			// Ownership ends after the Leave has been dispatched, so the Leave itself still runs
			// as the owner.
			if( _interaction == InteractionType.Leave && IsCurrentButton ) {
				EndButtonInteraction();
			}

		}
	}

	/// <summary>
	/// Flips y against ScreenHeight, e.g. height 1080 and touch y 100 give 980. The clipping area's
	/// offset is added only while the cursor is inside that area.
	/// </summary>
	Vector3 GetTouchPosition( Touch touch ) {

		var insideClippingArea = Vector2.zero;
		if( _clippingArea != null && _clippingArea.cursorIsInsideArea ) {
			insideClippingArea =  _clippingArea.inputPositionOffset;
		}
		
		return new Vector2( touch.position.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - touch.position.y ) + insideClippingArea;
	}

	/// <summary>
	/// Returns the first touch that is not ended or cancelled and lies inside the bounds. Null
	/// bounds give null.
	/// </summary>
	Touch? FindNewTouch( Rect? bounds ) {

		if( bounds.HasValue == false ) {
			return null;
		}

		foreach( Touch touch in Input.touches ) {
			if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) {				
				continue;
			}
			if( bounds.Value.Contains( GetTouchPosition( touch ) ) ) {
				return touch;
			}
		}

		return null;
	}

	/// <summary>
	/// Sets inside for the matching finger even when it has ended, so the caller can tell a release
	/// inside from one outside. The touch is returned only while it is active and inside.
	/// </summary>
	Touch? FindTouch( int fingerId, Rect? bounds, ref bool inside ) {

		if( bounds.HasValue == false ) {
			return null;
		}

		foreach( Touch touch in Input.touches ) {
			if( touch.fingerId != fingerId ) {
				continue;
			}
			inside = bounds.Value.Contains( GetTouchPosition( touch ) );
			if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) {
				return null;
			}
			else if( inside ) {
				return touch;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// _previousInteraction is only updated from a non-None result, so frames that return None
	/// between two identical one-shots still suppress the repeat.
	/// </summary>
	InteractionType ProcessTouches( Rect? bounds ) {

		if( _interaction != InteractionType.None ) {
			_previousInteraction = _interaction;
		}

		Touch? relevantTouch = null;

		// With no tracked finger, a new touch inside the bounds starts tracking and yields Press.
		if( _fingerId == -1 ) {
			_touchCancelled = false;
			relevantTouch = FindNewTouch( bounds );
			if( relevantTouch.HasValue ) {
				_currentPosition = GetTouchPosition( relevantTouch.Value );
				_fingerId = relevantTouch.Value.fingerId;
				return OneShotInteraction( InteractionType.Press );
			}
		} else {
			// Reset each frame so a finger that has disappeared from Input.touches counts as
			// outside.
			_touchInside = false;
			relevantTouch = FindTouch( _fingerId, bounds, ref _touchInside );
			if( relevantTouch.HasValue ) {
				if( _touchCancelled ) {
					return OneShotInteraction( InteractionType.Leave );
				}
				_currentPosition = GetTouchPosition( relevantTouch.Value );
				return InteractionType.Held;
			}
			// The finger was lost because it ended, left the bounds or vanished. Tracking stops,
			// and the result is Release if its last known position was inside, otherwise Leave.
			_fingerId = -1;
			if( _touchInside ) {
				return OneShotInteraction( InteractionType.Release );
			} 
			return OneShotInteraction( InteractionType.Leave );
		}

		return InteractionType.None;
	}

	/// <summary>
	/// Suppresses a repeat, e.g. Leave right after Leave returns None.
	/// </summary>
	InteractionType OneShotInteraction( InteractionType current ) {
		if( _previousInteraction == current ) {
			return InteractionType.None;
		}
		return current;
	}

	/// <summary>
	/// Example: press offset 10, parent width 400 and object width 100 give a maximum of 300. A
	/// delta of 30 gives x 40 with overflow 0, while a delta of 320 gives 330, clamped to 300, with
	/// overflow 30.
	/// </summary>
	void ProcessDrag() {

		var delta = _currentPosition - _pressPosition;
		// The delta axes are inverted for right or bottom anchors.
		if( _guiObject.anchor.right ) {
			delta.x = -delta.x;
		}
		if( _guiObject.anchor.bottom ) {
			delta.y = -delta.y;
		}

		var layout = _guiObject.getParent() as IGUIObject;
		var bounds = _guiObject.screenBounds;
		var parentBounds = layout.screenBounds;
		var moveMaxX = parentBounds.width - bounds.width;
		var moveMaxY = parentBounds.height - bounds.height;
		var unClampedX = _pressXOffset + delta.x;
		var unClampedY = _pressYOffset + delta.y;
		var clampedX = Mathf.Clamp( unClampedX, 0f, moveMaxX );
		var clampedY = Mathf.Clamp( unClampedY, 0f, moveMaxY );

		_guiObject.bounds.xoffset = clampedX;
		_guiObject.bounds.yoffset = clampedY;

		// Records how far the drag was pushed past the allowed range on each axis.
		_guiObject.setValue( "dragOverflowX", Mathf.Abs( unClampedX - clampedX ) );
		_guiObject.setValue( "dragOverflowY", Mathf.Abs( unClampedY - clampedY ) );
	}

	public void SetEditorObject( GUIEd_Object editorObject ) {
		_editorObject = editorObject;
	}

	InteractionType ProcessMouse( Rect? bounds ) {

		// Unlike the touch path, the previous interaction is overwritten every frame, including
		// after None.
		_previousInteraction = _interaction;
		var previousButton = _mouseButton;
		_mouseButton = MOUSE_NONE;

		var clippingAreaOffset = Vector2.zero;
		if( _clippingArea != null && _clippingArea.cursorIsInsideArea ) {
			clippingAreaOffset = _clippingArea.inputPositionOffset;
		}

		_currentPosition = new Vector2( Input.mousePosition.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - Input.mousePosition.y ) + clippingAreaOffset;

		// Null bounds are treated as outside.
		if( bounds.HasValue == false || bounds.Value.Contains( _currentPosition ) == false ) {
			if( _heldOutside == MOUSE_NONE ) {
				// Entering held-outside needs the last frame to be Held and the button not
				// released this frame.
				if( _previousInteraction == InteractionType.Held && ( Input.GetMouseButtonUp( previousButton ) == false ) ) {
					_heldOutside = previousButton;
				}
			} else {
				if(  _heldOutside == MOUSE_RIGHT && Input.GetMouseButtonUp( MOUSE_RIGHT ) ) {
					_heldOutside = MOUSE_NONE;
				} else if(  _heldOutside == MOUSE_LEFT && Input.GetMouseButtonUp( MOUSE_LEFT ) ) {
					_heldOutside = MOUSE_NONE;
				}
			}

			// The first frame outside after being over returns Release when _releaseOutside is
			// set, otherwise Leave; later frames return None.
			if( _over ) {
				_over = false;
				if( _releaseOutside ) {
					return InteractionType.Release;
				} else {
					return InteractionType.Leave;
				}
			}
			_over = false;
			return InteractionType.None;
		}

		// Being inside consumes the held-outside button, so it triggers at most one re-entry
		// Press.
		var wasHeldPreviously = _heldOutside;
		_heldOutside = MOUSE_NONE;

		// We're inside so give preference to maintaining state.
		if( Input.GetMouseButtonDown( MOUSE_LEFT ) || wasHeldPreviously == MOUSE_LEFT ) {
			_over = true;
			_mouseButton = MOUSE_LEFT;
			return InteractionType.Press;
		}
		// A release counts only if the same button produced the previous Press or Held.
		if( _previousInteraction == InteractionType.Press || _previousInteraction ==  InteractionType.Held ) {
			if( previousButton == MOUSE_LEFT && Input.GetMouseButtonUp( MOUSE_LEFT ) ) {
				_over = false;
				_mouseButton = MOUSE_LEFT;
				return InteractionType.Release;
			}
		}
		if( _previousInteraction == InteractionType.Press || _previousInteraction ==  InteractionType.Held ) {
			if( previousButton == MOUSE_LEFT && Input.GetMouseButton( MOUSE_LEFT ) ) {
				_mouseButton = MOUSE_LEFT;
				return InteractionType.Held;
			}
		}

		// Only check the right button if the left one isn't involved
		if( Input.GetMouseButtonDown( MOUSE_RIGHT ) || wasHeldPreviously == MOUSE_RIGHT ) {
			_over = true;
			_mouseButton = MOUSE_RIGHT;
			return InteractionType.Press;
		}
		if( _previousInteraction == InteractionType.Press || _previousInteraction ==  InteractionType.Held ) {
			if( previousButton == MOUSE_RIGHT && Input.GetMouseButtonUp( MOUSE_RIGHT ) ) {
				_over = false;
				_mouseButton = MOUSE_RIGHT;
				return InteractionType.Release;
			}
		}
		if( _previousInteraction == InteractionType.Press || _previousInteraction ==  InteractionType.Held ) {
			if( previousButton == MOUSE_RIGHT && Input.GetMouseButton( MOUSE_RIGHT ) ) {
				_mouseButton = MOUSE_RIGHT;
				return InteractionType.Held;
			}
		}

		// Over fires once on entry; idle frames inside after that return None.
		if( _over == false ) {
			_over = true;
			return InteractionType.Over;
		}
		return InteractionType.None;
	}

	/// <summary>
	/// The five synapse children are looked up once at construction, so children added later are
	/// not seen.
	/// </summary>
	internal class Events {
		
		GUIInputButton _button;

		internal Events( GUIInputButton button ) {
			_button = button;
			_onOver = _button.tryGetChild( "onOver" ) as Synapse;
			_onLeave = _button.tryGetChild( "onLeave" ) as Synapse;
			_onPress = _button.tryGetChild( "onPress" ) as Synapse;
			_onRelease = _button.tryGetChild( "onRelease" ) as Synapse;
			_onHeld = _button.tryGetChild( "onHeld" ) as Synapse;
		}

		Synapse _onOver;
		Synapse _onLeave;
		Synapse _onPress;
		Synapse _onRelease;
		Synapse _onHeld;

		/// <summary>
		/// Null states and the button's own editor object are skipped, so the button's object is
		/// never hidden by this.
		/// </summary>
		public void SetStateVis( GUIEd_Object state, bool vis ) {
			if( state != null && state != _button._editorObject ) {
				state._object.active = vis;
			}
		}

		/// <summary>
		/// Every state visual is hidden first, then only the one matching the interaction is shown.
		/// None therefore leaves all of them hidden.
		/// </summary>
		internal void Trigger( InteractionType interactionType ) {
			// Without an editor object there are no state visuals, signals or delegates, only the
			// synapse.
			if( _button._editorObject == null ) {
				// Picks the synapse for the interaction; None and other types map to null, which
				// Send ignores.
				Send( interactionType == InteractionType.Press ? _onPress : interactionType == InteractionType.Release ? _onRelease
					: interactionType == InteractionType.Held ? _onHeld : interactionType == InteractionType.Over ? _onOver
					: interactionType == InteractionType.Leave ? _onLeave : null );
				return;
			}
			SetStateVis( _button._editorObject.onPressState, false );
			SetStateVis( _button._editorObject.onReleaseState, false );
			SetStateVis( _button._editorObject.onHeldState, false );
			SetStateVis( _button._editorObject.onOverState, false );
			SetStateVis( _button._editorObject.onLeaveState, false );
			switch( interactionType ) {
				case InteractionType.None : 
					break;
				case InteractionType.Press : 
					SetStateVis( _button._editorObject.onPressState, true );
					Send( _onPress );
					if( _button._editorObject.onPressSignals != null ) {
						_button._editorObject.onPressSignals.SendSignals( _button._editorObject );
					}
					_button._editorObject.OnPress.Invoke();
					break;
				case InteractionType.Release : 
					SetStateVis( _button._editorObject.onReleaseState, true );
					Send( _onRelease );
					if( _button._editorObject.onReleaseSignals != null ) {
						_button._editorObject.onReleaseSignals.SendSignals( _button._editorObject );
					}
					_button._editorObject.OnRelease.Invoke();
					break;
				case InteractionType.Held :
					SetStateVis( _button._editorObject.onHeldState, true );
					Send( _onHeld );
					if( _button._editorObject.onHeldSignals != null ) {
						_button._editorObject.onHeldSignals.SendSignals( _button._editorObject );
					}
					_button._editorObject.OnMouseHeld.Invoke();
					break;
				case InteractionType.Over : 
					SetStateVis( _button._editorObject.onOverState, true );
					Send( _onOver );
					if( _button._editorObject.onOverSignals != null ) {
						_button._editorObject.onOverSignals.SendSignals( _button._editorObject );
					}
					_button._editorObject.OnMouseOver.Invoke();
					break;
				case InteractionType.Leave : 
					SetStateVis( _button._editorObject.onLeaveState, true );
					Send( _onLeave );
					if( _button._editorObject.onLeaveSignals != null ) {
						_button._editorObject.onLeaveSignals.SendSignals( _button._editorObject );
					}
					_button._editorObject.OnMouseOut.Invoke();
					break;
			}
		}

		/// <summary>
		/// A missing synapse child is skipped silently.
		/// </summary>
		void Send( Synapse synapse ) {
			if( synapse != null ) {
				synapse.Send();
			}
		}
	}
}
