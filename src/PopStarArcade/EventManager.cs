/*
 * Binds the framework's generic event manager to this game's EventType values.
 */
using UnityEngine;

namespace PopStarArcade {
public class EventManager : NorneFen.EventManagerBase<EventType> {
}
}
