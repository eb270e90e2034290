/*
 * Two-valued screen-space selector; TLOrigin is the zero default for unassigned fields.
 */
using UnityEngine;

public enum ScreenSpace
{
	TLOrigin,
	BLOrigin,
}
