/*
 * Routes each screen change through one flow location named Screens. FollowLink and GoBack store
 * the target name and send the flow to Screens, whose OnLocationChange then follows the stored
 * name. The visit stack is filled only through AddLinkToVisitStack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Screens : MonoBehaviour 
{
	public static Screens Instance;
	private string link = "Null";
    private List<string> visitStack = new List<string>();
	
	void Start()
	{
        Instance = this;
	}	
	
	public void FollowLink( string szLink )
	{
		if (szLink == String.Empty)
			Debug.Log("TRYING TO NAVIGATE TO NULL LINK");	
		
		Instance.link = szLink;
		Facades<FlowFacade>.Instance.FollowLink( "Screens" );	
	}

    public void GoBack()
    {
        // Pops the latest entry, or goes to Main Menu when the stack is empty.
        if (visitStack.Count > 0)
        {
            Instance.link = visitStack[visitStack.Count - 1];
            visitStack.RemoveAt(visitStack.Count - 1);
			Facades<FlowFacade>.Instance.FollowLink( "Screens" );
        }
        else
        {
            Instance.link = "Main Menu";
			Facades<FlowFacade>.Instance.FollowLink( "Screens" );
        }
    }
    
    public void ClearVisitStack()
    {
        visitStack.Clear();
    }

    public void AddLinkToVisitStack(string szLink)
    {
        visitStack.Add(szLink);
    }
	
	public void OnLocationChange( string[] args )
	{
		// For debug
		Debug.Log( "Link followed to " + args[1] + " from " + args[0] );
		
		Facades<FlowFacade>.Instance.FollowLink(Instance.link);
	}
}
