/* Linker script of the driver stand-in: the decorated names that the DllImports call. */
"?VTIO_DriverOpen@@YAGXZ" = vtio_driver_open;
"?VTIO_DriverClose@@YAGXZ" = vtio_driver_close;
"?VTIO_FindTotalCard@@YAGPEAGKK@Z" = vtio_find_total_card;
"?VTIO_GetDeviceAddress@@YAGGPEAKPEAG11@Z" = vtio_get_device_address;
"?VTIO_InpByte@@YAEK@Z" = vtio_inp_byte;
"?VTIO_OutpByte@@YAXKE@Z" = vtio_outp_byte;
