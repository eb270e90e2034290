/*
 * Copies one block of config values into the shared LUFAPI ApplicationSettings singleton and its
 * static key, so later LUFAPI requests read them. The constructor only stores the config node and
 * key. Nothing changes until apply() runs, and each apply overwrites whatever an earlier
 * LUFSettings instance wrote.
 */
using UnityEngine;
using TorroNor;

/**	
 * Responsible for setting the LUFAPI server URLs depending menu type and condif file.
 * For which server the game will communicate with
 * 
 * */

public class LUFSettings 
{
	private Neuron configParams;
	
	public string key = string.Empty;

	public LUFSettings( Neuron _configParams, string _key  )
	{
		configParams = _configParams;
		key = _key;
	}
	
	public void apply()
	{	
		// A null node returns before any setting is touched, so the key from an earlier apply also
		// stays in place.
		if(configParams == null)
		{
			Debug.Log(" LUF SETTINGS - configParams == null");
			return;
		}
		
		Debug.Log("LUF APPLY");
		
        // Each field is replaced only when the node has a child of that name. Example: if the
        // common node sets soapHost and the pool node does not, applying pool after common leaves
        // the common soapHost in use.
        LUFAPI.application.ApplicationSettings.Instance.gameId = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.gameId, "gameId");
		LUFAPI.application.ApplicationSettings.Instance.ssURL = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.ssURL, "stateServicesURL");
		
		LUFAPI.application.ApplicationSettings.Instance.codeValidationURL = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.codeValidationURL, "codeValidationURL");
		
		LUFAPI.application.ApplicationSettings.Instance.soapHost = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.soapHost, "soapHost");
		LUFAPI.application.ApplicationSettings.Instance.soapMethod = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.soapMethod, "soapMethod");
		LUFAPI.application.ApplicationSettings.Instance.soapMethodXMLns = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.soapMethodXMLns, "soapMethodXMLNS");
		LUFAPI.application.ApplicationSettings.Instance.soapAction = setValueIfAttributeExists(configParams, LUFAPI.application.ApplicationSettings.Instance.soapAction, "soapAction");
		
		LUFAPI.application.ApplicationSettings.STATESERVICE_XOR_KEY = key;
		
		Debug.Log("LUF gameId [" + LUFAPI.application.ApplicationSettings.STATESERVICE_GAME_ID + "]");
		Debug.Log("LUF ssURL [" + LUFAPI.application.ApplicationSettings.STATESERVICE_URL + "]");

	}
	
	private string setValueIfAttributeExists(Neuron parent,string returnString, string attributeName)
    {
    	// A missing child leaves returnString as passed in, so the caller's current value is
    	// written back unchanged.
    	Neuron attribute = parent.tryGetChild(attributeName);
    	if(attribute != null)
    	{
    		returnString = attribute.Value.String;
    	}
    	return returnString;
    }
}
