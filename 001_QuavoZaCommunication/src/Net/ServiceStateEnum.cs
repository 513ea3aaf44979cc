/*
 * Lists five service states with explicit values 0 to 4; Online is 0, the default for an
 * unassigned field.
 */
using System;

namespace QuavoZa.Communication.Net
{
  public enum ServiceStateEnum
  {
    Online           = 0,
    OnlineBackup     = 1,
    Offline          = 2,
    NotAvailable     = 3,
    Exception        = 4,
  }
}
