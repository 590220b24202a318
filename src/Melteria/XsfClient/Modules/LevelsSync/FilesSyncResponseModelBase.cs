/*
 * Base for sync answers that list which files to fetch; subclasses fill FilesToUpdate while
 * parsing.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public abstract class FilesSyncResponseModelBase : XsfAnswerModel
    {
        public IEnumerable<ActualFileInfo> FilesToUpdate { get; protected set; }
    }
}
