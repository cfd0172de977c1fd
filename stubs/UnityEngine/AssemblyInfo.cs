// Stand-in plumbing: lets the plug-in stand-ins call the engine stand-in's message dispatch.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Plugins")]
