/*
 * Process-wide flag, guarded by one lock, telling whether a solution-opened event should be
 * handled. EntryPointTemplateWizard clears it for a wizard run and sets it again afterward.
 */
namespace Telerik.JustMock.VS.VSTemplateWizard
{
    public class SolutionEventsSynchronizer
    {
        private static readonly SolutionEventsSynchronizer instance;
        private static readonly object synchObject;
        private SolutionEventsSynchronizer()
        {
            // Writes the field rather than the property because the static constructor builds the
            // instance before synchObject exists, and locking on null would throw.
            this.shouldHandleSoulutionOpenedEvent = true;
        }
        static SolutionEventsSynchronizer()
        {
            instance = new SolutionEventsSynchronizer();
            synchObject = new object();
        }
        public static SolutionEventsSynchronizer Instance
        {
            get { return instance; }
        }

        private bool shouldHandleSoulutionOpenedEvent;
        public bool ShouldHandleSoulutionOpenedEvent
        {
            get
            {
                lock (synchObject)
                {
                    return shouldHandleSoulutionOpenedEvent;
                }
            }
            set
            {
                lock (synchObject)
                {
                    shouldHandleSoulutionOpenedEvent = value;
                }
            }
        }
    }
}
