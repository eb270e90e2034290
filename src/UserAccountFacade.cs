/*
 * Registers itself with Facades as the UserAccountFacade on construction.
 */
using UnityEngine;
using TorroNor;

public class UserAccountFacade : Neuron
{   
    public UserAccountFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {    
        Facades<UserAccountFacade>.Register(this);
    }
}
