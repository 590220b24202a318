/*
 * Stack trace text plus a check for whether it is empty.
 */
using System;

namespace Melteria.Logger.Model {
    public interface IStackTrace {
        String GetStackTrace();
        Boolean IsEmpty();
    }
}
