/*
 * Stage of an InitItem: INIT after construction, LOAD after Load has been called.
 */
using LORSADEX.Definitions;
using LORSADEX.IPComm;

namespace Player.src.Core.Viewer
{
    public enum InitState { INIT = 0, LOAD = 1 }

}
