// Stand-in of the Welririx platform: the host drives the applets through the framework's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Welririx.Host")]
