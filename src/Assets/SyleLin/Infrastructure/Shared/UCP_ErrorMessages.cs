/*
 * Supplies fixed UCP error message texts through read-only static properties, each returning a
 * private static readonly string field. Nothing here formats or alters the text, so every read of
 * a property yields the same string.
 */
namespace Assets.SyleLin.Infrastructure.Shared
{
	public static class UCP_ErrorMessages
	{
		/// <summary>
		/// The getters below only read these fields, so changing a message means editing its
		/// initializer here.
		/// </summary>
		private static readonly string _errorNoActionForEvent = "UCP: No action for this Application Event";
		private static readonly string _errorNoActionForUnknownEvent = "UCP: Unknown type of Application Event";
		private static readonly string _errorNoValidApplicationEventIdentifier = "UCP: No valid Application Event Identifier";
		private static readonly string _errorDependenciesAreNull = "UCP: External dependencies are null";
		private static readonly string _errorInitInstanceNotCalled = "At first it requires to init  by InitInstance static method.";
		private static readonly string _errorEmptyCampaignDescriptions = "UCP: List of campaign descriptions is empty";
		private static readonly string _errorEmptyCampaignButtons = "UCP: List of campaign buttons is empty";
		private static readonly string _errorContentManagerBusy = "UCP: Content manager is busy";

		public static string ErrorNoActionForEvent
		{
			get { return _errorNoActionForEvent; }
		}

		public static string ErrorNoActionForUnknownEvent
		{
			get { return _errorNoActionForUnknownEvent; }
		}

		public static string ErrorNoValidApplicationEventIdentifier
		{
			get { return _errorNoValidApplicationEventIdentifier; }
		}

		public static string ErrorDependenciesAreNull
		{
			get { return _errorDependenciesAreNull; }
		}

		/// <summary>
		/// Unlike the other texts, this one has no UCP: prefix; UMDErrorMessages holds a separate
		/// UMD text under the same name.
		/// </summary>
		public static string ErrorInitInstanceNotCalled
		{
			get { return _errorInitInstanceNotCalled; }
		}

		public static string ErrorEmptyCampaignDescriptions
		{
			get { return _errorEmptyCampaignDescriptions; }
		}

		public static string ErrorEmptyCampaignButtons
		{
			get { return _errorEmptyCampaignButtons; }
		}

		public static string ErrorContentManagerBusy
		{
			get { return _errorContentManagerBusy; }
		}
	}
}
