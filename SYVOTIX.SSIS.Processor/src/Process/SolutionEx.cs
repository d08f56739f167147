/*
 * Declares an internal serializable class whose regions hold no members.
 */
using System;
using System.Diagnostics;

namespace SYVOTIX.SSIS.Processor.Process
{
    [Serializable]
    class SolutionEx
    {
        #region Constructor

        #endregion

        
        #region Externals

        #endregion
    }
}
