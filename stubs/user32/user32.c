/* Stand-in for the Windows API calls that the forms make through user32.dll (ReleaseCapture,
   SendMessage). Under Mono, built as libuser32.dll.so beside the exe; the calls do nothing here. */
int ReleaseCapture(void) { return 1; }
long SendMessage(void *hwnd, int msg, void *wparam, void *lparam) { return 0; }
long SendMessageW(void *hwnd, int msg, void *wparam, void *lparam) { return 0; }
