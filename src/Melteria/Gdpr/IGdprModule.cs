/*
 * Declares the GDPR module: Init with data and an optional popup path, consent listeners, and
 * events for popup shown, accept and learn more.
 */
using System;

namespace Melteria.Gdpr {
    public interface IGdprModule {
        event EventHandler PopupShowed;
        event EventHandler AcceptPressed;
        event EventHandler LearnMorePressed;
        void Init(GdprInitData data, string popupPath = "");
        void AddConsentListener(IGdprConsentListener listener);
    }
}
