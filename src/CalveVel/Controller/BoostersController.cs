using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using BubbleBirds5.Model.Boosts;

namespace CalveVel.Controller
{
    public class BoostersController : PermanentSingleton<BoostersController>
    {
        private const string BOOSTERS_FILE_NAME = "Boosters.json";
		
        #region Properties

        /// <summary>
        /// Бустеры игрока.
        /// </summary>
        BoostersContainer BoostersContainer
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// загрузка бустеров с сервера.
        /// </summary>
        /// <param name="callback">The callback to invoke, if any.</param>
        public void LoadBoosters(System.Action callback = null)
        {
            // The callback is passed on to the HTTP manager, and LoadResponseCallback never calls
            // it.
            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsString(BOOSTERS_FILE_NAME, LoadResponseCallback,
                                                                        callback, FileRequestMode.Normal);
        }

        #endregion
		
        #region Additional Methods

        /// <summary>
        /// Callback to process server response to our request for a file with boosters.
        /// </summary>
        /// <param name="httpResult">The <b>HttpResult</b> from our request.</param>
        void LoadResponseCallback(HttpResult httpResult)
        {
            // Responses other than OK are ignored, leaving any earlier boosters in place.
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
				try 
				{
                // A parse failure is logged and the previous container is kept.
                BoostersContainer = BoostersContainer.Parse(httpResult.ResponseString);
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.LogException(ex);
				}
			}
        }

        #endregion
    }
}
