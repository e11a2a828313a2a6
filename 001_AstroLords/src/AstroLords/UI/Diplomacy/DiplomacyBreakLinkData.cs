/*
 * Immutable pair of an expiry tick and a localization key that drives a countdown label.
 */
using System;

namespace AstroLords.UI.Diplomacy
{
  public class DiplomacyBreakLinkData
  {
    public readonly long expireAt;

    public readonly String title;

    public DiplomacyBreakLinkData(long expireAt, string title)
    {
      this.expireAt = expireAt;
      this.title = title;
    }
  }
}
