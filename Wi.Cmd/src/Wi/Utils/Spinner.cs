using System;
using System.Threading;

namespace Wi.Utils
{
    /// <summary>
    /// Console spinner turned by a timer every delay ms until stopped; Stop wipes it and its
    /// message from the line. Nothing is drawn when the output is not a terminal.
    /// </summary>
    public class Spinner : IDisposable
    {
        private readonly int delay;
        private readonly object sync = new object();
        private Timer timer;
        private string message = "";
        private int turn;

        public Spinner(int delay)
        {
            this.delay = delay;
        }

        public void Start()
        {
            Start("");
        }

        public void Start(string message)
        {
            lock (sync)
            {
                if (timer != null || Console.IsOutputRedirected) return;
                this.message = message;
                Console.Write(message);
                timer = new Timer(Turn, null, 0, delay);
            }
        }

        private void Turn(object state)
        {
            lock (sync)
            {
                if (timer != null) Console.Write("|/-\\"[turn++ % 4] + "\b");
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (timer == null) return;
                timer.Dispose();
                timer = null;
                Console.Write("\r" + new string(' ', message.Length + 1) + "\r");
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
