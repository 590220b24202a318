/*
 * Unity component whose Start and Update methods have empty bodies, so attaching it to a
 * GameObject adds no behaviour.
 */
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.View;
using BubbleBirds5.View.Map;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;


namespace BubbleBirds5.Controller.Game
{
    public class GPGSPopupController : MonoBehaviour 
    {
        void Start () {
		
        }
	
        void Update () {
		
        }
    }
} 
