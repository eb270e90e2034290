/*
 * Two-valued unit selector; Pixels is the zero default for unassigned fields.
 */
using UnityEngine;

public enum MeasurementUnit
{
	Pixels,
	Percent,
}
