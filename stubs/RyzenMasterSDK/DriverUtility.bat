@rem Placeholder stand-in for the AMD Ryzen Master SDK driver utility (outside vendor content), copied beside
@rem InstallRyzenMasterSDK by its build; installs nothing.
