/*
 * Converts paths between relative and absolute form; the contract also has a parameterless Init.
 */
using UnityEngine;

namespace CalveVel.Helpers.FileSystem.Model
{
    public interface IPathConverter
    {
        void Init();
        string RelativeToAbsolute(string relativePath);
        string AbsoluteToRelative(string absolutePath);
    }
}
