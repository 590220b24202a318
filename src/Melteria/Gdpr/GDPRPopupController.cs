/*
 * A concrete consent popup hooks its agree and learn-more buttons to the base-class handlers on
 * Awake and unhooks them on destroy. It fills its header, body, link and agree-button labels from
 * the view data that the base Init supplies.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Melteria.Gdpr
{
	public class GDPRPopupController : GDPRPopupControllerBase 
	{
		[SerializeField] Text _header;
		[SerializeField] Text _body;
		[SerializeField] Text _learnMoreText;
		[SerializeField] Button _learnMoreButton;

		[SerializeField] Button _agreeButton;
		[SerializeField] Text _agreeButtonText;

		void Awake()
		{
			_agreeButton.onClick.AddListener(OnAgreeButtonClick);
			_learnMoreButton.onClick.AddListener(OnLearnMoreClick);
		}

		void OnDestroy()
		{
			_agreeButton.onClick.RemoveListener(OnAgreeButtonClick);
			_learnMoreButton.onClick.RemoveListener(OnLearnMoreClick);
		}
	/// <summary>
	/// The base Init calls this right after storing _viewData, so the view data is already set when
	/// the labels are read.
	/// </summary>
	protected override void InitImpl()
	{
		_header.text = _viewData.Header;
		_body.text = _viewData.Body;
		_learnMoreText.text = _viewData.LearnMore;

		_agreeButtonText.text = _viewData.ButtonYes;
	}
	}
}
