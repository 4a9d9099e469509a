/*
 * Code-behind declaring the two parameters a parent passes in: a Commentary, and a boolean that
 * defaults to true.
 */
using Microsoft.AspNetCore.Components;
using CALDAREN.Client.Interfaces;
using CALDAREN.Client.State;
using CALDAREN.Shared.Models;


namespace CALDAREN.Client.Components
{
    public partial class CommentaryCard : ComponentBase
    {
        [Parameter] public Commentary commentary { get; set; }
        [Parameter] public bool showImage { get; set; } = true;
    }
}
