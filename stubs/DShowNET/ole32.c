/*
 * Stand-in for ole32 (libole32.so): CoCreateInstance hands each request to the managed creator that the
 * DShowNET stand-in registers through RegisterCreator (ComServer in StandIn.cs), which makes the object.
 */
typedef int (*creator_t)(const void *clsid, const void *iid, void **ppv);

static creator_t creator;

void RegisterCreator(creator_t managedCreator)
{
	creator = managedCreator;
}

int CoCreateInstance(const void *clsid, void *outer, unsigned context, const void *iid, void **ppv)
{
	if (creator == 0) {
		*ppv = 0;
		return (int)0x80040154; /* REGDB_E_CLASSNOTREG */
	}
	return creator(clsid, iid, ppv);
}
