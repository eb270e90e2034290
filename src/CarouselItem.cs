using TorroNor;
using UnityEngine;

/// <summary>
/// Lets a party item be parented to a chosen location and later put back under its earlier parent,
/// and sets its layer together with its model renderers.
/// </summary>
public class CarouselItem: PartyItem
{
	Transform _location;
	Transform _parent;
	Vector3 _localPosition;
	Quaternion _localOrientation;
	Vector3 _localScale;
	
	public Transform Location
	{
		get
		{
			return _location;
		}
		
		set
		{
			_location = value;
		}
	}
	
	public bool attached
	{
		get
		{
			if (_location == null) return false;
			return true;
		}
		
		set
		{
			if (_location == null) return;
			
			// Attaching records the current parent and local position and rotation, then snaps to
			// the location's origin; detaching restores those records, so it needs an earlier
			// attach.
			if (value)
			{
				_parent = transform.parent;
				_localPosition = transform.localPosition;
				_localOrientation = transform.localRotation;
				
				transform.parent = _location;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}
			else
			{
				transform.parent = _parent;
				transform.localPosition = _localPosition;
				transform.localRotation = _localOrientation;
			}
		}
	}
	
	public int layer
	{
		get
		{
			return gameObject.layer;
		}
		
		set
		{
			gameObject.layer = value;
			
			// A GameObject's layer does not pass to its children, so each renderer in models is
			// set as well.
			foreach (MeshRenderer renderer in models)
				renderer.gameObject.layer = value;
		}
	}
}
