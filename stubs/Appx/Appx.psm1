# Stand-in for the Windows-only Appx and DISM cmdlets that RemoveAPP runs, for pwsh with this folder's parent
# in $env:PSModulePath. A package is a folder under $env:APPX_STORE (default ./appx): installed/<PackageFullName>
# for a package installed for the user (its Name is the full name up to the first "_"), and
# provisioned/<PackageName> for one provisioned on the system.
function Store([string]$List) { Join-Path ($env:APPX_STORE ?? 'appx') $List }

function Get-AppxPackage([string]$Name = '*') {
    Get-ChildItem (Store installed) -Directory -ErrorAction SilentlyContinue |
        ForEach-Object { [pscustomobject]@{ Name = $_.Name.Split('_')[0]; PackageFullName = $_.Name } } |
        Where-Object Name -like $Name
}

function Remove-AppxPackage {
    param([Parameter(Mandatory, Position = 0, ValueFromPipelineByPropertyName)][Alias('PackageFullName')][string]$Package)
    process { Remove-Item (Join-Path (Store installed) $Package) -Recurse }
}

function Get-AppxProvisionedPackage([switch]$Online) {
    Get-ChildItem (Store provisioned) -Directory -ErrorAction SilentlyContinue |
        ForEach-Object { [pscustomobject]@{ PackageName = $_.Name } }
}

function Remove-AppxProvisionedPackage {
    param([switch]$Online, [Parameter(Mandatory, ValueFromPipelineByPropertyName)][string]$PackageName)
    process { Remove-Item (Join-Path (Store provisioned) $PackageName) -Recurse }
}
