using Xunit;
public class JobTests { [Fact] public void Placeholder() { } }
