/*
 * Stand-in for user32's ShowWindow, for running under Mono on Linux: there is no window to show
 * or hide, so it only reports success.
 */
int ShowWindow(void *window, int command)
{
    (void)window;
    (void)command;
    return 1;
}
