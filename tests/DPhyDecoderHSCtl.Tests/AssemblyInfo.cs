// WinForms under Mono (libgdiplus) and the program's statics do not bear parallel test classes.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
