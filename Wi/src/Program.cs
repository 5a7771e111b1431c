namespace Wi
{
    /// <summary>
    /// Values match the Env indexes used by the interpreter prompt and SQL mode.
    /// </summary>
    enum Environments
    {
        production = 0,
        sandbox = 1,
        sql = 2
    }

    class Program
    {
        static void Main(string[] args)
        {
            // Never returns; the interpreter loop runs inside its constructor.
            new Interpreter(args);
        }
    }
}
