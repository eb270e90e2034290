using UnityEngine;

/// <summary>
/// GUIScreenDock's anchor returns fixed values and ignores setters, so writes through this
/// interface need not stick.
/// </summary>
public interface IGUIAnchor
{
    bool    left { get; set; }
    bool    top { get; set; }
    bool    bottom { get; set; }
    bool    right { get; set; }
    bool    horizontal { get; set; }
    bool    vertical { get; set; }
    
    float lockratio { get; set; }
    GUIAnchor.LockAspect lockaspect { get; set; }
	
	AnchorMode anchorModeH { get; set; }
	AnchorMode anchorModeV { get; set; }
}

public interface IGUIClippingArea
{
    Vector2 inputPositionOffset { get; }
    bool cursorIsInsideArea { get; }
}

//GUIObject is the interface describing a tranformation rectangle in the GUI framework
//UIGroup/anchor constains local coordinates and properties that affect chidren
public interface IGUIObject
{
    IGUIObject uiGroup{ get; }//structural parent
    
    IGUIAnchor anchor { get; }//anchor structure
    GUIRect bounds{ get; }//localspace bounds of the widget transformation rectangle.
    
    Rect screenBounds { get; }//screenspace bounds of the widget transformation rectangle.
    float depth { get; }
    
    /// <summary>
    /// Unit rect. GUIScreenDock flips y for BLOrigin.
    /// </summary>
    Rect GetNormalizedScreenRect(ScreenSpace screenSpace);
    
    /// <summary>
    /// On GUIScreenDock, setting these while playing also notifies the layout facade.
    /// </summary>
    bool    active { get; set; }
    bool    interactive { get; set; }
    
    
    GameObject gameObject { get; }
}
