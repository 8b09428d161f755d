/*
 * Stand-in for olepro32 (libolepro32.so): OleCreatePropertyFrame. The stand-in camera has no
 * property pages, so no frame is shown; it returns S_OK as the real call does after the user closes it.
 */
int OleCreatePropertyFrame(void *owner, int x, int y, const void *caption, int objectCount,
                           void **objects, int pageCount, void *pageClsids, int lcid,
                           int reserved, void *reserved2)
{
	return 0;
}
