using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHold : MonoBehaviour, IPointerDownHandler {
    
    //Hold time
    private float click_Time;

    /// <summary>
    /// Uses unscaled real time, so the hold duration ignores Time.timeScale.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        //Get RealWorld time
        click_Time = Time.realtimeSinceStartup;
    }

	//Calculate Hold time
	public float GetHoldDuration(){

		// Before any press click_Time is 0, so the result is the time since startup.
		return Time.realtimeSinceStartup - click_Time;
	}

	public void ResetHoldTimer () {
		//Update RealWorld time
		click_Time = Time.realtimeSinceStartup;
	}	
}
