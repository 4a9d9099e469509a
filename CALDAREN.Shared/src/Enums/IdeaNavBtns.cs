namespace CALDAREN.Shared.Enums;

public enum IdeaNavBtns
{
    /// <summary>
    /// Names are PascalCase, so ToString returns PascalCase text; renaming changes that text.
    /// </summary>
    Overview, NavTable, Commentary, Events, Research, Conditions, CompanyFilings, Notes, Contacts
}
