/*
 * Concrete button that raises EventType game events through the generic event-throwing button.
 */
using UnityEngine;
using NorneFen;

namespace PopStarArcade
{
    public class UIBtnThrowGameEvent : NorneFen.UI.UIBtnThrowEvent<EventType>
    {
    }
}
