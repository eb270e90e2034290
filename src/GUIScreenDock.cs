/*
 * Acts as the root GUI object for one screen: an IGUIObject whose bounds are the whole screen and
 * whose state lives in the GUIEd_Screen passed as the creation parameter. It is its own uiGroup,
 * sits at depth 0 and shares one fixed anchor with every other dock. Setting active or interactive
 * writes through to the screen component and, while playing, sends the matching message to
 * GUILayoutFacade. Setting active also switches the GUIEd_Object children and enables or disables
 * the screen component itself.
 */
using UnityEngine;
using TorroNor;

public class GUIScreenDock: Neuron, IGUIObject
{
    
    /// <summary>
    /// Fixed anchor reporting top-left docking, centre mode on both axes and no aspect lock; every
    /// setter discards its value.
    /// </summary>
    internal class GUIScreenAnchor: IGUIAnchor
    {
        public GUIScreenAnchor(){}
        public bool left {	get { return true;} set {}}
        public bool top {	get { return true;} set {}}
        public bool bottom {	get { return false;} set {}}
        public bool right {	get { return false;} set {}}
        public bool horizontal {	get { return false;} set {}}
        public bool vertical {	get { return false;} set {}}
        public float lockratio {	get { return 1.0f;} set {}}
        public GUIAnchor.LockAspect lockaspect {	get { return GUIAnchor.LockAspect.None;} set {}}
        public AnchorMode anchorModeH {	get { return AnchorMode.Center;} set {}}
        public AnchorMode anchorModeV {	get { return AnchorMode.Center;} set {}}
    }

    /// <summary>
    /// One instance, created by the first dock and shared by all of them.
    /// </summary>
    private static GUIScreenAnchor s_anchor = null;
    private Rect _rect;
    private Rect _screenBoundsNormalised;
    private GUIEd_Screen _monoScreen;
    private GameObject _gameObject;
    
    public GUIScreenDock(Neuron parent, CreationParameters parameters):base(parent, parameters)
    {
        if (s_anchor == null)
            s_anchor = new GUIScreenAnchor();
        
        // parameters.param must be a GUIEd_Screen; otherwise _monoScreen is null and the next line
        // throws.
        _monoScreen = parameters.param as GUIEd_Screen;
        _gameObject = _monoScreen.gameObject;
        
    }
        
    public GUIEd_Screen MonoScreen {get {return _monoScreen;}}
    public IGUIObject uiGroup { get{ return this; } }
    public GameObject gameObject { get{ return _gameObject; } }
    public IGUIAnchor anchor { get{ return s_anchor; } }
    /// <summary>
    /// Always null after logging a warning; callers need screenBounds.
    /// </summary>
    public GUIRect bounds { get { Debug.LogWarning("Screen Dock has no local bounds, use screenBounds instead."); return null; } }
    public Rect screenBounds { get{ return GetScreenRect(); } }
    public float depth  { get {return 0.0f;} }
    public string localisationRoot { get{ return _monoScreen.localisationRoot; } }
    public bool overlay { get{ return _monoScreen.overlay; } }
    public bool modal { get{ return _monoScreen.modal; } }
    public bool solo { get{ return _monoScreen.solo; } }
    
    public bool active
    {
        get{ return _monoScreen.isActive; }
        set
        {
            _monoScreen.isActive = value;
            
            //legacy code used to make all GUIEd_Objects on dock active/inactive
            //to keep screens working
            foreach (Transform child in _monoScreen.transform)
            {
                GUIEd_Object guiObject = child.GetComponent<GUIEd_Object>();
                if (guiObject != null)
                    guiObject._object.active = value;
            }
            
            // The layout message and the screen callbacks are sent only in play mode after loading
            // has finished; otherwise only the flags change.
            if(Application.isPlaying && TorroNorBehaviour.IsLoadFinished)
            {
                if(value)
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Activate, null);
                    
                    if (_monoScreen != null)
                    {
                        _monoScreen.enabled = true;
                        // DontRequireReceiver means no error is raised when nothing handles the
                        // message.
                        _monoScreen.SendMessage("OnScreenActivated", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Deactivate, null);
                    
                    if (_monoScreen != null)
                    {
                        _monoScreen.enabled = false;
                        _monoScreen.SendMessage("OnScreenDeactivated", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
    
    public bool interactive
    {
        get{ return _monoScreen.interactive; }
        set
        {
            _monoScreen.interactive = value;
            
            // Unlike active, this does not wait for loading to finish before messaging
            // GUILayoutFacade.
            if(Application.isPlaying)
            {
                if(value)
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Interactive, null);
                else
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.NonInteractive, null);
            }
        }
    }
    
    /// <summary>
    /// Reuses one field; Rect is a struct, so each caller gets its own copy.
    /// </summary>
    private Rect GetScreenRect()
    {
        _rect.xMin = 0.0f;
        _rect.yMin = 0.0f;
        _rect.xMax = Facades<GUILayoutFacade>.Instance.ScreenWidth;
        _rect.yMax = Facades<GUILayoutFacade>.Instance.ScreenHeight;
        return _rect;
    }
    
    public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
    {
        _screenBoundsNormalised.xMin = 0.0f;
        _screenBoundsNormalised.yMin = 0.0f;
        _screenBoundsNormalised.xMax = 1.0f;
        _screenBoundsNormalised.yMax = 1.0f;
        
        // A bottom-left origin flips the rect vertically: after these setters y is 1 and height is
        // -1.
        if (screenSpace == ScreenSpace.BLOrigin)
        {
            _screenBoundsNormalised.yMin = 1.0f;
            _screenBoundsNormalised.yMax = 0.0f;
        }
        
        return _screenBoundsNormalised;
    }
}
