/* Stand-in for GetProductdll.dll, which reads the product id of the machine from its PCI devices.
   Here the machine's product id is the setting $PRODUCT_ID_PCI (decimal, or hex as 0x50F0); without it
   the machine has no known product id and the call returns 0. */
#include <stdlib.h>

int GetProductID_PCI(void)
{
    const char *id = getenv("PRODUCT_ID_PCI");
    return id ? (int)strtol(id, NULL, 0) : 0;
}
