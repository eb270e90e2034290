/*
 * Callback type that hands a TorroNor.Neuron value and an XML string together.
 */
using UnityEngine;

public delegate void OnXMLLoadComplete(TorroNor.Neuron parameter, string xml);
