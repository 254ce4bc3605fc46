# Settings shared by the scripts. Each one written ${NAME:-default} can be set in the environment instead.
DB_HOST="${DB_HOST:-127.0.0.1}"
DB_PORT="${DB_PORT:-5544}"
DB_NAME="${DB_NAME:-telnoren}"
WEB_PORT="${WEB_PORT:-8088}"
FASTCGI_PORT="${FASTCGI_PORT:-9088}"
# The PayPal stand-in (stubs/PayPalStandIn); Telnoren.Web/Web.config's PayPal.Sandbox* name the same port.
PAYPAL_PORT=5590
