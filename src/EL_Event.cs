/// <summary>
/// Event handler with no argument.
/// </summary>
public delegate void EL_Event();

/// <summary>
/// Event handler with one argument.
/// </summary>
public delegate void EL_Event<T>( T iValue );
