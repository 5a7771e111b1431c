using RalsaFen.Db.Client46;
using System;

namespace Wi.Cmd
{
  /// <summary>
  /// Callers may omit spin, which defaults to true. Get runs the command as Run does and returns
  /// the reply it left.
  /// </summary>
  public interface ICmd { void Run(String request, Boolean spin = true); BasicResponse Get(String request, Boolean spin = true); }
}
