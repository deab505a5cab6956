using System;
using System.Runtime.CompilerServices;

namespace TORTEZA.WebMailReader
{
  internal class ThrottleEntry
  {
    /// <summary>
    /// An unset entry holds DateTime.MinValue for both times and zero throttle.
    /// </summary>
    internal DateTime StartTime;
    internal DateTime EndTime;
    internal int ThrottleValue;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ThrottleEntry()
    {
    }
  }
}
