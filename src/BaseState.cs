/*
 * Declares contracts for resolvers that raise start and finish events around Resolve, and for
 * requesters whose request event passes the requester, typed as its own interface.
 */
using System;

public interface IStateResolver
{
    event Action<IStateResolver> OnResolveStarted;
    event Action<IStateResolver> OnResolved;

    bool StateWasChanged { get; }

    void Resolve();
}

public interface IRequester<T>
{
    event Action<T> OnSendRequest;
}

public interface IBlocksUpdateRequester : IRequester<IBlocksUpdateRequester>
{
}

public interface IResetUnchangedStatesRequester : IRequester<IResetUnchangedStatesRequester>
{
}
