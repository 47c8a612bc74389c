using System;

namespace Dradato.Unity.UI
{
    /// <summary>
    /// Please use the following order in the script class:
    /// 
    /// 1) duration -> lengthOf[what you animate]
    /// 2) callback
    /// </summary>
    public interface IAnimateableUIElement
    {       
        void expand(float animTime, float delay = 0.0f, Action finishedCallback = null);
        void collapse(float animTime, float delay = 0.0f, Action finishedCallback = null);
        void abortAnim();
    }
}
