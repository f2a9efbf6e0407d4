<?php
// Stand-in for HotelTV's SINCSettings.php: prints the SINC server's address that the install's settings hold.
echo get_cfg_var('sinc_url');
