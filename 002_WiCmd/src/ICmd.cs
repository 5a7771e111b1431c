using System;

namespace Wi.Cmd
{
  /// <summary>
  /// Callers may omit spin, which defaults to true.
  /// </summary>
  public interface ICmd { void Run(String request, Boolean spin = true); }
}
