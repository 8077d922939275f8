/*
 * Base type for every statistics action. Subclasses store their fields as strings in ParamaterData
 * and supply the action Name, while Occured holds when the action happened.
 */
using System;
using System.Collections.Generic;

namespace LanviRo.Services.Statistics
{
  public abstract class StatisticsAction
  {
    private DateTime _occured = new DateTime();
    public DateTime Occured
    {
      get
      {
        return _occured;
      }
      set
      {
        // Local times are stored as UTC, while UTC and Unspecified values are kept as given. An
        // unset Occured stays at DateTime.MinValue.
        if (value.Kind == DateTimeKind.Local)
        {
          _occured = value.ToUniversalTime();
        }
        else
        {
          _occured = value;
        }
      }
    }

    abstract internal string Name
    {
      get;
    }

    internal Dictionary<string, string> ParamaterData
    {
      get;
      set;
    }

    protected StatisticsAction()
    {
      ParamaterData = new Dictionary<string, string>();
    }
  }
}
