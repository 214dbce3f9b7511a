/*
 * Holds a member's table options and per-player notes as a custom message; JumpToTable starts
 * true, the others false or null.
 */
using System;
using System.Collections.Generic;

namespace CyneNorServer
{
  public class MemberPreference : ICustomMessage
  {
    public bool RunItTwice;
    public bool AutoMuck;
    public bool JumpToTable = true;
    public Dictionary<int, string> PlayerNotes;
    public CustomMessageType Type { get { return CustomMessageType.MemberPreference; } }
  }
}
