/*
 * Event types: StartLevel goes on the menu's local manager, and UpdateChestProgress goes on the
 * global one.
 */
using BubbleBirds5.Events;

public class MenuBonuseLoactionEvent : EventBase { }

public sealed class StartLevel : MenuBonuseLoactionEvent { }

public class GlobalBonuseLoactionEvent : EventBase { }

public sealed class UpdateChestProgress: GlobalBonuseLoactionEvent { }
