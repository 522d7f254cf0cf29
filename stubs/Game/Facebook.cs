// Stand-in for the Facebook SDK: only the namespace Facebook.Unity, which UISettings imports and never uses (compiled into Game: an empty namespace is not visible across assemblies).
namespace Facebook.Unity {
}
