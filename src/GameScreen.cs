/*
 * Drives the in-game header and footer. Awake finds the footer buttons and a timer by child path.
 * StartIntro hides them, StartGame shows the timer and left button and resets the timer's shader,
 * SetProgress feeds its angle, and EndGame swaps to the right button. LateUpdate aims the main
 * camera at GamesMaker.currentLookat while it is set.
 */
using UnityEngine;

public class GameScreen : MonoBehaviour
{
    #region Helper

    /// <summary>
    /// A missing path logs a warning and gives null; later code checks only the timer for null.
    /// </summary>
    private GUIEd_Object FindObject(string obj)
    {
        Transform child = transform.Find(obj);
        if(child == null)
        {
            Debug.LogWarning("Could not find " + obj + " on the game screen: " + name);
            return null;
        }
        return child.gameObject.GetComponent<GUIEd_Object>();
    }

    #endregion

	#region Private Fields

    GUIEd_Object _leftButton;
    GUIEd_Object _rightButton;
    GUIEd_Object _timer;
    Material _timerMaterial;

	#endregion
	
	#region Main Interface
    private void Awake()
    {
        _leftButton = FindObject("Footer/Left");
        _rightButton = FindObject("Footer/Right");
        _timer = FindObject("Header/Paw/Timer");
    }

    public void StartIntro()
    {
        _leftButton._object.active = false;
        _rightButton._object.active = false;
        if(_timer)
        {
            _timer._object.active = false;
        }
    }
    
    public void StartGame()
    {
        if(_timer)
        {
            _timer._object.active = true;
            _timer._object.imageData.material.SetFloat("_AA", 0.005f);
            // _Angle starts at 0 and SetProgress drives it from then on.
            _timer._object.imageData.material.SetFloat("_Angle", 0);
            _timer._object.uniformColor = new Color(1, 0.3f, 0.6f);
        }

        _leftButton._object.active = true;
        _rightButton._object.active = false;

    }

    public void SetProgress(float t)
    {
        if(_timer)
        {
            _timer._object.imageData.material.SetFloat("_Angle", t);
        }
    }

	public void EndGame()
	{
	    _leftButton._object.active = false;
	    _rightButton._object.active = true;
	}

    #endregion

    /// <summary>
    /// LateUpdate runs after the Update calls, so this look-at overrides any other camera motion in
    /// the frame.
    /// </summary>
    private void LateUpdate()
    {
        // ugly hack to make the camera look at things in game and bonus modes. Call GamesMaker.Instance.Reset() to remove.
        if (GamesMaker.currentLookat != null)
            Camera.main.transform.LookAt(GamesMaker.currentLookat);    
    }
}
