/*
 * Loaded once and saved every ten seconds by UMDEventPacketsListManager.
 */
using System.Collections.Generic;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDEventPacketsIO
    {
        void Save(List<IUMDEvent> packages);
        List<IUMDEvent> Load();
    }
}
