// Stand-in for Unity's UnityEngine.MonoBehaviour (Unity is not available on this machine).
using System.Collections;

namespace UnityEngine
{
    // Messages (Awake, Start, Update, ...) are found by reflection and sent by Host.
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine up to its first yield now; Host resumes it frame by frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.coroutines)
            {
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                {
                    c.stopped = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.stopped = true;
                }
            }
        }
    }
}
