/*
 * Two-valued time selector; DAY is the zero default for unassigned fields.
 */
using UnityEngine;

public enum TimeOfDay
{
	DAY, NIGHT
}
