/*
 * Runs one state at a time from states registered by enum id, each with start, update and end
 * callbacks and a main animation name. setState ends the old state and starts the new one, and
 * update forwards to the current state. The machine begins in a shared Inactive state whose
 * callbacks do nothing.
 */
using System;
using System.Collections.Generic;

public abstract class StateMachine
{
	public delegate void stateFunction();
	
	private Dictionary<Enum, State> states = new Dictionary<Enum, State>();
	private State currentState = State.Inactive;
	
	public void addState(Enum id, stateFunction start, stateFunction update, stateFunction end, string metadata)
	{
		// Adding the same id twice throws.
		states.Add(id, new State(id, start, update, end, metadata));
	}
	
	public void setState(Enum state)
	{
		// already in this state
		if(state.ToString() == currentState.id.ToString())
			return;
		
		currentState.end();
		// An unregistered id throws here, after the old state's end has already run.
		currentState = states[state];
		currentState.start();
	}
	
	public void update()
	{
		currentState.update();
	}
	
	public Enum currentStateId
	{
		get { return currentState.id; }
	}
	
	public string mainAnim
	{
		get { return currentState.mainAnim; }
	}
	
	private class State
	{
		public Enum id;
		public stateFunction start;
		public stateFunction update;
		public stateFunction end;
		public string mainAnim;
		
		private static State inactive;
		
		public State(Enum id, stateFunction start, stateFunction update, stateFunction end, string mainAnim)
		{
			this.id = id;
			this.start = start;
			this.update = update;
			this.end = end;
			this.mainAnim = mainAnim;
		}
		
		public static State Inactive
		{
			get
			{
				if(inactive == null)
					inactive = new State(InactiveId.INACTIVE, new stateFunction(doNothing), new stateFunction(doNothing), new stateFunction(doNothing), string.Empty);
				
				return inactive;
			}
		}
		
		private static void doNothing()
		{
		}
		
		private enum InactiveId
		{
			INACTIVE
		}
	}
}
