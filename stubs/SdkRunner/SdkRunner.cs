// Stand-in support for the outside SDKs (no Unity counterpart): on a device they answer later from their own
// threads; here a hidden object runs their delayed answers on the engine's frames and prints what they did.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubSupport
{
    internal class SdkRunner : MonoBehaviour
    {
        const int FramesPerSecond = 60;

        class Job
        {
            public int Frames;
            public Func<bool> Until;
            public Action Action;
        }

        static SdkRunner s_Runner;
        readonly List<Job> m_Jobs = new List<Job>();

        public static bool Online
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public static void Print(string line)
        {
            if (EngineDriver.Output != null)
            {
                EngineDriver.Output(line);
            }
        }

        // Runs action after that many seconds of frames (at least the next frame).
        public static void After(float seconds, Action action)
        {
            Get().m_Jobs.Add(new Job { Frames = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond)), Action = action });
        }

        // Runs action on the first frame (from the next one) where until() holds.
        public static void When(Func<bool> until, Action action)
        {
            Get().m_Jobs.Add(new Job { Frames = 1, Until = until, Action = action });
        }

        // Calls each handler of a delegate, skipping those whose object is gone (an earlier world's components).
        public static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null)
            {
                return;
            }
            foreach (T d in handlers.GetInvocationList())
            {
                UnityEngine.Object target = d.Target as UnityEngine.Object;
                if (d.Target is UnityEngine.Object && target == null)
                {
                    continue;
                }
                call(d);
            }
        }

        static SdkRunner Get()
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("[SDK]");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<SdkRunner>();
            }
            return s_Runner;
        }

        void Update()
        {
            foreach (Job job in m_Jobs.ToArray())
            {
                if (--job.Frames > 0 || (job.Until != null && !job.Until()))
                {
                    continue;
                }
                m_Jobs.Remove(job);
                job.Action();
            }
        }
    }
}
