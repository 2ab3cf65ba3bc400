/*
 * Logs enable, start and disable events for an instance and runs a coroutine that logs and
 * increments a counter every second, showing how coroutines behave when the component is disabled.
 * The coroutine starts only in Start, so once it has been stopped on disable it does not resume on
 * re-enable, while counter keeps its last value.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Testing
{
    public class TestCoroutine : MonoBehaviour
    {
        readonly Logger logger = Logger.Create<TestCoroutine>(LogLevel.Trace);

        [SerializeField] string id;
        [SerializeField] bool stopAllCoroutinesOnDisable;

        int counter;

        void OnEnable()
        {
            logger.Trace("OnEnable", id, counter);
        }

        void Start()
        {
            logger.Trace("Start", id);
            StartCoroutine(Routine());
        }

        IEnumerator Routine()
        {
            while (true)
            {
                logger.Trace("Routine", id, counter);
                counter++;
                yield return new WaitForSeconds(1);
            }
        }

        void OnDisable()
        {
            logger.Trace("OnDisable", id, stopAllCoroutinesOnDisable ? nameof(StopAllCoroutines) : "");

            if (stopAllCoroutinesOnDisable)
            {
                StopAllCoroutines();
            }
        }
    }
}
