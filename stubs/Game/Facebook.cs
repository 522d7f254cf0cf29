// Stand-in for the Facebook SDK (Facebook.Unity): only the namespace, which UISettings imports and never uses (compiled into Game: an empty namespace is not visible across assemblies).
namespace Facebook.Unity {
}
