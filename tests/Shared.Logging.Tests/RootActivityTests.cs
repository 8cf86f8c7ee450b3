/*
 * Checks that disposing RootActivity stops its activity and restores the earlier one as Current,
 * and that a second Dispose changes nothing.
 */
using System.Diagnostics;
using Shared.Logging.Instrumentation;
using Xunit;

namespace Shared.Logging.Tests
{
    public class RootActivityTests
    {
        [Fact]
        public void DisposeStopsTheActivityAndRestoresTheEarlierOneOnce()
        {
            Activity parent = new Activity("parent").Start();
            // Clearing Current makes root start with no parent.
            Activity.Current = null;
            Activity root = new Activity("root").Start();

            var rootActivity = new RootActivity(root, parent);
            rootActivity.Dispose();

            Assert.True(root.IsStopped);
            Assert.Same(parent, Activity.Current);

            Activity.Current = null;
            rootActivity.Dispose();
            Assert.Null(Activity.Current);
        }
    }
}
