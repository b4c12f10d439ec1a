/// <summary>Base type of ThreadHelpers.ThreadAffineSlot; it has no members of its own.</summary>
internal class ValueHolder<T>
{
}

internal interface IStateTracker
{
}

internal interface ITrackedValue<T>
{
}

internal interface IIdentifiable
{
}

internal interface IResettable
{
}
