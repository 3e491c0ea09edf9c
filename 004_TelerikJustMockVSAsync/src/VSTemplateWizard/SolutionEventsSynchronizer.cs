/*
 * Process-wide singleton holding one flag that says whether a solution-opened event should be
 * handled. The flag starts true, and EntryPointTemplateWizard clears it for the length of a wizard
 * run. Every read and write takes a lock on one shared object.
 */
namespace Telerik.JustMock.VS.Async.VSTemplateWizard
{
    public class SolutionEventsSynchronizer
    {
        private static readonly SolutionEventsSynchronizer instance;

        private static readonly object synchObject;

        private bool shouldHandleSoulutionOpenedEvent;

        static SolutionEventsSynchronizer()
        {
            instance = new SolutionEventsSynchronizer();
            synchObject = new object();
        }

        private SolutionEventsSynchronizer()
        {
            this.shouldHandleSoulutionOpenedEvent = true;
        }

        public static SolutionEventsSynchronizer Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Each get and each set is locked on its own, so a read followed by a write is not one
        /// atomic step.
        /// </summary>
        public bool ShouldHandleSoulutionOpenedEvent
        {
            get
            {
                lock (synchObject)
                {
                    return this.shouldHandleSoulutionOpenedEvent;
                }
            }

            set
            {
                lock (synchObject)
                {
                    this.shouldHandleSoulutionOpenedEvent = value;
                }
            }
        }
    }
}
