using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class ExitGame : MonoBehaviour
{
	public Fader fader;
	
	
		float _lastDashButtonTime;
		float _lastDashTime;

		public float doubleTapTime = 0.5f;
		public float dashWaitTime = 2f;
	
		[SerializeField]
		Button.ButtonClickedEvent m_OnClick = new Button.ButtonClickedEvent();
	
		// Update is called once per frame
		void Update()
		{

			// Input is ignored for dashWaitTime seconds after an exit fires, and the first tap
			// only fades in.
			if (isDashPossible && Input.GetKeyUp(KeyCode.Escape)) 
			{
				// Check for a double click/tap

			if(fader != null)
			{
				fader.FadeIn();
			}

				//Call OnClick method
				if (Time.time - _lastDashButtonTime < doubleTapTime)
					DoDoubleDash();

				// Update the dash stuff
				_lastDashButtonTime = Time.time;
			}
		}

	/// <summary>
	/// Same double tap rule as the Escape key, for a UI button.
	/// </summary>
	public void ExitClick()
	{
		if (isDashPossible) 
		{
			// Check for a double click/tap
			
			if(fader != null)
			{
				fader.FadeIn();
			}
			
			//Call OnClick method
			if (Time.time - _lastDashButtonTime < doubleTapTime)
				DoDoubleDash();
			
			// Update the dash stuff
			_lastDashButtonTime = Time.time;
		}
	}
	
	
	
	bool isDashPossible { get { return (Time.time - _lastDashTime) > dashWaitTime; } }
	
	void DoDoubleDash()
	{
		_lastDashTime = Time.time;
		m_OnClick.Invoke();
	}
	
	
}
