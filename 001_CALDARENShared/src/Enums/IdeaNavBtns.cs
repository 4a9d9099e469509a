namespace CALDAREN.Shared.Enums;

public enum IdeaNavBtns
{
    /// <summary>
    /// Names are lowercase, so ToString returns lowercase text; renaming changes that text.
    /// </summary>
    overview, navTable, commentary, events, research, conditions, companyFilings, notes, contacts
}
