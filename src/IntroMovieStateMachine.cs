using UnityEngine;

//this class is attached to the state machine like an animation state
//allows us to call events when the player watches the intro movie.
public class IntroMovieStateMachine : StateMachineBehaviour
{
    /// <summary>
    /// Entering this animator state counts the intro as watched. The flag is saved before going
    /// Home, so the movie is treated as seen even if navigation is cut short.
    /// </summary>
    override public void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
    {
        PlayerPrefs.SetInt("intro_viewed", 1);
        Managers.Screen.NavigateTo(TScreen.Home);
    }
}
