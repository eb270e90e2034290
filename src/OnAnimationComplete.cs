/*
 * Parameterless void callback type; combined handlers run in order when invoked.
 */
using UnityEngine;

public delegate void OnAnimationComplete();
