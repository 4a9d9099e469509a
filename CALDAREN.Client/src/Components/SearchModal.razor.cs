/*
 * Partial Razor component class that holds a private reference to a Modal.
 */
using Microsoft.AspNetCore.Components;

namespace CALDAREN.Client.Components
{
	public partial class SearchModal : ComponentBase {
		private Modal modal { get; set; }
	}
}
