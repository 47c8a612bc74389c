/*
 * Declares a scene startup queue of coroutines with a settable step index and count, the current
 * routine, a running flag and queue control methods, plus a two-value loading strategy.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dradato.Unity.Scene
{
    public enum InSceneLoadingStrategy : int
    {
        PreLoading = 0,
        InBackground = 1
    }

    public interface IStartupQued
    {
        List<IEnumerator> StartupQue { get; }
        int CurrentStartupQueStep { set; get; }
        int StartupQueStepCount { set; get; }
        IEnumerator CurrentStartupCoroutine { get; }
        bool QueIsRunning { get; }

        void startNextQueRoutine();
        bool initializeSceneStartup();
    }
}
