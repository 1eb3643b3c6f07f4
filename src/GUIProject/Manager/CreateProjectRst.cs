/*
 * Result codes for a project creation: success or one of three failures.
 */
using SolriTor;
using SolriTor.GUIProject.Manager;

namespace SolriTor.GUIProject.Manager
{
    public enum CreateProjectRst
    {
        Success,
        AlreadyExist,
        InvalidPath,
        OtherError,
    }
}
