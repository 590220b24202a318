using UnityEngine;

/// <summary>
/// This script, when attached to a panel, will populate its UIPopupList with available languages.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	/// <summary>
	/// The list is filled in Awake and the change handler is added in Start. So the handler is not
	/// yet registered when the value is set during the first Refresh.
	/// </summary>
	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	void Start ()
	{
		EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; });
	}

	/// <summary>
	/// Refresh the list of available languages.
	/// </summary>

	public void Refresh ()
	{
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			// Selects the current language. Nothing changes while Localization.knownLanguages is
			// null.
			mList.value = Localization.language;
		}
	}
}
