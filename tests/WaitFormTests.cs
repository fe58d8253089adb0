/*
 * Checks the WaitForm contract through its public surface. The dialog shows while work runs on a
 * thread other than the caller's, and that work receives null sender and arguments. Run returns
 * only after the work ends. Handlers added with OnDoSomething run after the constructor's work, in
 * the order they were added. An exception from the work comes back out of Run, and the dialog is
 * then hidden.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BraveVel;
using Xunit;

namespace BraveVel.Tests
{
    public class WaitFormTests
    {
        [Fact]
        public void RunShowsDialogAndReturnsOnlyAfterWorkRanOnAnotherThreadWithNullArguments()
        {
            int callerThread = Thread.CurrentThread.ManagedThreadId;
            // The starting values are the ones the asserts reject: a matching thread id and a
            // non-null sender and args. A test would therefore fail if the work never ran.
            int workThread = callerThread;
            object sender = this;
            EventArgs args = EventArgs.Empty;
            bool shown = false;
            bool finished = false;
            WaitForm form = null;
            // form is assigned before Run is called, so the closure can reach it once the work
            // starts.
            form = new WaitForm(delegate (object s, EventArgs e)
            {
                shown = (bool)form.Invoke(new Func<bool>(delegate { return form.Visible; }));
                workThread = Thread.CurrentThread.ManagedThreadId;
                sender = s;
                args = e;
                // Sleeping keeps the work busy, so finished being true after Run shows that Run
                // waited for it.
                Thread.Sleep(300);
                finished = true;
            });
            form.Run();
            Assert.True(shown);
            Assert.True(finished);
            Assert.NotEqual(callerThread, workThread);
            Assert.Null(sender);
            Assert.Null(args);
        }

        [Fact]
        public void AddedHandlersRunInOrderAfterConstructorWorkAndRemovedOnesDoNot()
        {
            List<string> ran = new List<string>();
            EventHandler removed = delegate { ran.Add("removed"); };
            WaitForm form = new WaitForm(delegate { ran.Add("constructor"); });
            form.OnDoSomething += delegate { ran.Add("first"); };
            form.OnDoSomething += removed;
            form.OnDoSomething += delegate { ran.Add("second"); };
            // The removed handler sits between the other two, so the expected list also checks
            // that their order holds.
            form.OnDoSomething -= removed;
            form.Run();
            Assert.Equal(new[] { "constructor", "first", "second" }, ran);
        }

        [Fact]
        public void RunClosesDialogAndRethrowsWhenWorkThrows()
        {
            WaitForm form = new WaitForm(delegate { throw new InvalidOperationException("work failed"); });
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(delegate { form.Run(); });
            Assert.Equal("work failed", error.Message);
            Assert.False(form.Visible);
        }

        [Fact]
        public void RunWithoutWorkClosesByItself()
        {
            WaitForm form = new WaitForm();
            form.Run();
            Assert.False(form.Visible);
        }
    }
}
