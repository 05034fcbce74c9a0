/* Stand-in for lansavan_kds.exe, the LansaVan KDS app that the wizard installs; not the real program.
   Prints that it runs and from which folder, then waits until it is ended. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    char slozka[4096];
    printf("LansaVan KDS (stand-in) runs in %s\n", getcwd(slozka, sizeof slozka) ? slozka : "?");
    fflush(stdout);
    for (;;)
        pause();
}
